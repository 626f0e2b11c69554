/*
 * A MonoBehaviour that holds the minimap zoom and exposes its own instance.
 */
using UnityEngine;

public class MinimapManager : MonoBehaviour
{
	public static MinimapManager Instance;
	public float ZoomLevel = 1f;

	void Awake()
	{
		Instance = this;
	}
}
