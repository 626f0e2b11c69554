/*
 * Holds the current race; cancelling logs who cancelled it and clears it, and does nothing if no
 * race is running.
 */
using UnityEngine;

/// <summary>Holds the race being run.</summary>
public class RaceManager
{
	public static RaceHandler currentRace;

	public static void cancelRace(bool byPlayer)
	{
		if (currentRace == null)
			return;
		Debug.Log(byPlayer ? "Race cancelled by the player" : "Race cancelled");
		currentRace = null;
	}
}
