using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the traffic waypoints: each child is a group, and each group's children are its waypoints
/// in order.
/// </summary>
public class SimpleTrafficSpawner : MonoBehaviour
{
	public static SimpleTrafficSpawner self;

	void Awake()
	{
		self = this;
	}

	/// <summary>The index wraps around the group.</summary>
	public static Vector3 posForWaypoint(int group, int index)
	{
		Transform waypoints = self.transform.GetChild(group);
		return waypoints.GetChild(index % waypoints.childCount).position;
	}

	/// <summary>One of the count waypoints nearest the position, at random.</summary>
	public static Vector3 GetRandomWaypoint(Vector3 position, int count)
	{
		List<Vector3> all = new List<Vector3>();
		foreach (Transform waypoints in self.transform)
			foreach (Transform waypoint in waypoints)
				all.Add(waypoint.position);
		all.Sort((a, b) => (a - position).sqrMagnitude.CompareTo((b - position).sqrMagnitude));
		return all[Random.Range(0, System.Math.Min(count, all.Count))];
	}
}
