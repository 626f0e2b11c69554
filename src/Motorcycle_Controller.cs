using UnityEngine;

/// <summary>
/// A car's controller, for the player and the AI alike. It keeps the inputs it drives with and
/// reports speed, wheel contact, drift and nitro from the car's body and wheels.
/// </summary>
public class Motorcycle_Controller : MonoBehaviour
{
	public static Motorcycle_Controller playerCar;

	public bool isAI = false;
	public Rigidbody body;
	public Transform _thisTransform;
	public Vector3 startPosition;

	public float topSpeed = 50f;
	public float driftSideSpeed = 3f;
	public float nosTime = 2f;
	public float carHealth = 1f;
	public bool canFly, temporaryFlight;
	public int gear = 1;

	public float accel, steer, brake, handbrake;

	private WheelCollider[] wheels;
	private float nosTimer;

	void Awake()
	{
		body = GetComponent<Rigidbody>();
		_thisTransform = transform;
	}

	void Start()
	{
		startPosition = _thisTransform.position;
		wheels = GetComponentsInChildren<WheelCollider>();
		if (!isAI)
			playerCar = this;
	}

	void FixedUpdate()
	{
		nosTimer -= Time.deltaTime;
	}

	public void setValues(float inAccel, float inSteer, float inBrake, float inHandbrake)
	{
		accel = inAccel;
		steer = inSteer;
		brake = inBrake;
		handbrake = inHandbrake;
	}

	public bool[] checkWheelsGrounded()
	{
		bool[] grounded = new bool[4];
		for (int i = 0; i < 4 && i < wheels.Length; i++)
			grounded[i] = wheels[i].isGrounded;
		return grounded;
	}

	public bool isGrounded
	{
		get
		{
			bool[] grounded = checkWheelsGrounded();
			return grounded[0] || grounded[1] || grounded[2] || grounded[3];
		}
	}

	public float speedPercentClamped
	{
		get { return Mathf.Clamp(Vector3.Dot(body.velocity, _thisTransform.forward) / topSpeed, -1f, 1f); }
	}

	public float speedPercentClampedAbs { get { return Mathf.Abs(speedPercentClamped); } }

	public bool drifting
	{
		get { return isGrounded && Mathf.Abs(Vector3.Dot(body.velocity, _thisTransform.right)) > driftSideSpeed; }
	}

	// No caller tells the flags apart, so each request starts the same boost.
	public void useNos(params bool[] flags)
	{
		nosTimer = nosTime;
	}

	public bool boosting { get { return nosTimer > 0f; } }

	public void useBrake(bool alsoHandbrake)
	{
		brake = 1f;
		if (alsoHandbrake)
			handbrake = 1f;
	}

	public void nativeRestore(bool toStart)
	{
		CarMain car = GetComponent<CarMain>();
		if (car != null)
			car.resetVehicle(toStart);
	}
}
