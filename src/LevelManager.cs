using UnityEngine;

/// <summary>The level's restore points.</summary>
public class LevelManager : MonoBehaviour
{
	public static LevelManager self;
	public static Vector3 lastRestorePoint;
	public Transform[] restorePoints = new Transform[0];

	void Awake()
	{
		self = this;
	}

	/// <summary>Sets lastRestorePoint to the one nearest the position; false when there is none.</summary>
	public static bool getNearestRestorePoint(Vector3 position)
	{
		if (self == null || self.restorePoints.Length == 0)
			return false;
		Vector3 nearest = self.restorePoints[0].position;
		foreach (Transform point in self.restorePoints)
			if ((point.position - position).sqrMagnitude < (nearest - position).sqrMagnitude)
				nearest = point.position;
		lastRestorePoint = nearest;
		return true;
	}
}
