using UnityEngine;

/// <summary>Switches the camera between the follow view and the dash view.</summary>
public class CameraSwitch : MonoBehaviour
{
	public static CameraSwitch Instance;
	public static Transform nextDashTarget, nextFollowTarget;
	public bool dashView;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>Toggles the view, or without toggle goes back to the follow view.</summary>
	public void doCameraSwitch(bool toggle)
	{
		dashView = toggle && !dashView;
	}
}
