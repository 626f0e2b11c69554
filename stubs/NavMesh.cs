// Stand-in for the Unity engine's navigation (UnityEngine.AI): the walkable mesh is the ground plane
// y = 0, and a path between two points on it is the straight line between them. Not Unity's code.
namespace UnityEngine.AI
{
	public struct NavMeshHit
	{
		public Vector3 position;
	}

	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
		public NavMeshPathStatus status;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		/// <summary>Hits the point straight below or above within maxDistance.</summary>
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit();
			if (Mathf.Abs(sourcePosition.y) > maxDistance)
				return false;
			hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0f, sourcePosition.z) };
			return true;
		}
	}

	/// <summary>Keeps its settings. It has no path of its own, so it is never pending and always complete.</summary>
	public class NavMeshAgent : Behaviour
	{
		public float radius = 0.5f;
		public float speed = 3.5f;
		public bool autoRepath = true;
		public bool isStopped;
		public bool pathPending { get { return false; } }
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			return true;
		}

		/// <summary>Both ends must lie within a unit of the mesh; the corners are their points on it.</summary>
		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			NavMeshHit from, to = new NavMeshHit();
			bool found = NavMesh.SamplePosition(transform.position, out from, 1f, NavMesh.AllAreas)
				&& NavMesh.SamplePosition(targetPosition, out to, 1f, NavMesh.AllAreas);
			path.corners = found ? new[] { from.position, to.position } : new Vector3[0];
			path.status = found ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
			return found;
		}

		public void ResetPath() { isStopped = false; }
		public void Stop() { isStopped = true; }
		public void Resume() { isStopped = false; }
	}
}
