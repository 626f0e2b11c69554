/*
 * Shows or hides its list of decoration objects together; it has no other state.
 */
using UnityEngine;

/// <summary>The race selector and its decorative objects.</summary>
public class RaceSelectorManager : MonoBehaviour
{
	public static RaceSelectorManager self;
	public GameObject[] dynStuff = new GameObject[0];

	void Awake()
	{
		self = this;
	}

	public void showDynStuff()
	{
		// A null entry in dynStuff would throw here.
		foreach (GameObject g in dynStuff)
			g.SetActive(true);
	}

	public void hideDynStuff()
	{
		foreach (GameObject g in dynStuff)
			g.SetActive(false);
	}
}
