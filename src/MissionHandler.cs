using UnityEngine;
using System.Collections.Generic;

/// <summary>A mission: its chase route, its AI cars and what the player has done in it.</summary>
public class MissionHandler
{
	public bool chaseMode;
	public List<Transform> chaseWaypoints = new List<Transform>();
	public List<Motorcycle_Controller> aiCars = new List<Motorcycle_Controller>();
	public int bigJumps, flips;

	/// <summary>The index wraps around the route.</summary>
	public Transform getChaseWaypoint(int index)
	{
		return chaseWaypoints[index % chaseWaypoints.Count];
	}

	public Motorcycle_Controller getFirstAICar()
	{
		return aiCars.Count > 0 ? aiCars[0] : null;
	}
}
