using UnityEngine;
using System.Collections.Generic;

/// <summary>An object of the level. A detail-only one shows only at detail level 0.</summary>
public class CObject : MonoBehaviour
{
	public static List<CObject> allObjects = new List<CObject>();
	public static int actveMoverCount;

	public bool detailOnly;
	public bool isMover;
	private Vector3 startPosition;

	void Awake()
	{
		allObjects.Add(this);
	}

	void Start()
	{
		startPosition = transform.position;
	}

	public Vector3 getStartPosition()
	{
		return startPosition;
	}
}
