/*
 * Tracks the player car's position on a square grid, keeping the last time each cell was entered,
 * counts the cells entered in the last few seconds, and counts active mover objects. Objects'
 * detail state changes only when UpdateObjectQuality is called.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the level's objects: their detail level, and the grid cells the player's car has visited.
/// </summary>
public class CObjectManager : MonoBehaviour
{
	public static string carGrid = "";
	public static Dictionary<string, float> gridTimes = new Dictionary<string, float>();
	public static int numActiveGrids;
	public static float gridSize = 100f;
	public static float activeGridSeconds = 5f;

	public static string getDebugString
	{
		get { return "grid " + carGrid + " visited " + gridTimes.Count + " active " + numActiveGrids + " movers " + CObject.actveMoverCount; }
	}

	/// <summary>Applies Moo_Detect.detailLevel: a detail-only object hides at level 1.</summary>
	public static void UpdateObjectQuality()
	{
		// Destroyed objects compare equal to null in Unity and are pruned before the loop touches
		// their gameObject.
		CObject.allObjects.RemoveAll(o => o == null);
		foreach (CObject o in CObject.allObjects)
			if (o.detailOnly)
				o.gameObject.SetActive(Moo_Detect.detailLevel == 0);
	}

	void Update()
	{
		if (Motorcycle_Controller.playerCar != null)
		{
			Vector3 pos = Motorcycle_Controller.playerCar._thisTransform.position;
			// Example: at x = 150, z = -30 with size 100, the key is "1_-1", because
			// FloorToInt(-0.3) is -1.
			carGrid = Mathf.FloorToInt(pos.x / gridSize) + "_" + Mathf.FloorToInt(pos.z / gridSize);
			gridTimes[carGrid] = Time.time;
		}
		numActiveGrids = 0;
		foreach (float visited in gridTimes.Values)
			if (Time.time - visited < activeGridSeconds)
				numActiveGrids++;
		CObject.allObjects.RemoveAll(o => o == null);
		CObject.actveMoverCount = CObject.allObjects.FindAll(o => o.isMover && o.gameObject.activeInHierarchy).Count;
	}
}
