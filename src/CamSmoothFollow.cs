using UnityEngine;

/// <summary>
/// The game camera. It looks at the car's centre of mass from the view CameraSwitch picks: it
/// glides behind the car in the follow view and sits at the dash in the dash view.
/// </summary>
public class CamSmoothFollow : MonoBehaviour
{
	public static Transform nextCenterOfMass;
	public static bool stuckInWater;
	public static bool shakeEnabled = true;

	static bool newTargetPending, smoothToNewTarget;

	public Transform centerOfMass;
	public float followSpeed = 4f;

	/// <summary>From the next frame the camera follows nextCenterOfMass; without smooth it cuts there.</summary>
	public static void setNewTargetFlag(bool smooth)
	{
		newTargetPending = true;
		smoothToNewTarget = smooth;
	}

	void Start()
	{
		shakeEnabled = PlayerPrefs.GetInt("shakeEnabled", 1) == 1;
	}

	void Update()
	{
		bool cut = false;
		if (newTargetPending)
		{
			newTargetPending = false;
			centerOfMass = nextCenterOfMass;
			cut = !smoothToNewTarget;
		}
		if (centerOfMass == null || CameraSwitch.Instance == null)
			return;

		Transform view = CameraSwitch.Instance.dashView ? CameraSwitch.nextDashTarget : CameraSwitch.nextFollowTarget;
		if (view == null)
			return;
		if (CameraSwitch.Instance.dashView)
		{
			transform.position = view.position;
			transform.rotation = view.rotation;
			return;
		}
		transform.position = cut ? view.position : transform.position + (view.position - transform.position) * Mathf.Clamp01(followSpeed * Time.deltaTime);
		transform.LookAt(centerOfMass.position);
	}
}
