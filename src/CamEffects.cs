using UnityEngine;
using System.Collections.Generic;

/// <summary>The camera's effect scripts, grouped by the quality tier that uses them.</summary>
public class CamEffects : MonoBehaviour
{
	public static CamEffects self;
	public static Camera currentCamera;

	public List<Behaviour> hiQualityScripts = new List<Behaviour>();
	public List<Behaviour> medQualityScripts = new List<Behaviour>();
	public List<Behaviour> lowQualityScripts = new List<Behaviour>();

	void Awake()
	{
		self = this;
		currentCamera = GetComponent<Camera>();
	}
}
