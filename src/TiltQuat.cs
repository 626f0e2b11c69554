using UnityEngine;

/// <summary>Reads the device tilt each frame for tilt steering.</summary>
public class TiltQuat : MonoBehaviour
{
	public static TiltQuat self;

	public float xPos;
	/// <summary>The tilt scaled by the saved steering sensitivity, from -1 to 1.</summary>
	public float weightedXPos;

	void Awake()
	{
		self = this;
	}

	void Update()
	{
		xPos = Input.acceleration.x;
		weightedXPos = Mathf.Clamp(xPos * SetSensitivity.sensitivity, -1f, 1f);
	}
}
