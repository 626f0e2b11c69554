/*
 * Tracks the player's vehicle for stunts, achievements and driving input. On Start the component
 * caches its controller and physics parts, keeps itself only on a non-AI car, publishes itself as
 * Instance and hands camera targets over. Each physics step, checkStunts measures travel since
 * lastCarPosition and runs small state machines for fence hits, drifts, boosts, jumps, glides, big
 * air, flips and barrel rolls. It reports progress to SimpleBonusHandler and unlocks
 * CheevieManager achievements. Each frame, SendInput merges axes, tilt and HUD buttons (set
 * through setKey) into throttle, steer, brake and handbrake for the controller. resetVehicle
 * rights the car and starts a cooldown that pauses stunt checks.
 */
using UnityEngine;

public class CarMain : MonoBehaviour
{
	/// <summary>
	/// Set in Start to the player's car; on an AI car this component destroys itself before it
	/// could assign it.
	/// </summary>
	public static CarMain Instance;
	public bool healthEnabled = true;
	private bool m_bBrakeRelease;

	private bool forwardButton, backwardButton, leftButton, rightButton, handbrakeButton;
	/// <summary>
	/// Shared with the settings menu; when true, SendInput steers from tilt and ignores the left
	/// and right buttons.
	/// </summary>
	public static bool accelerometerControls = true;

	private float health;
	public float maxHealth = 20000.0f;

	public Motorcycle_Controller myController;
	public Transform thisTransform;
	public Rigidbody body;
	
	private EVP.VehicleController m_Car;
	
	private bool gotValues;
	
	public Transform dashTarget, followTarget;
	/// <summary>
	/// Roll tracker driven by the z angle: 1 while z is under 140, 2 while above 220, 3 or 4 after
	/// turning upside down from 1 or 2; 0 after a restore or while pitched steeply.
	/// </summary>
	public int barrelRollPos;
	/// <summary>
	/// Pitch tracker: 1 near level and not flipped, 2 near level while flipped, 3 or 4 once pitched
	/// steeply from 1 or 2; 0 after a restore.
	/// </summary>
	public int flipPos;
	/// <summary>
	/// True while roll is between 140 and 220 degrees; set near the end of checkStunts, so the
	/// pitch check reads the previous step's value.
	/// </summary>
	public bool flipped;

	public GameObject bonusText;
	private string[] stuntText;
	public float stuntTimer, lastStuntTime;
	public int stuntComboCount;

	public bool leftWheelsStuntActive, rightWheelsStuntActive;
	public bool simpleStunts;
	public bool combosEnabled;
	
	public bool enableCarReset = true;
	public bool repairOnReset = true;

	public int totalStuntComboTime = 9;

	/// <summary>
	/// Caches the components once, and gotValues makes later calls return at once. Without a
	/// Motorcycle_Controller the component destroys itself immediately.
	/// </summary>
	void getValues()
	{

		if(gotValues) return;
		gotValues = true;
			
		myController = GetComponent<Motorcycle_Controller>();
		body = GetComponent<Rigidbody>();
		m_Car = GetComponent<EVP.VehicleController>();
		thisTransform = transform;

		if(myController == null)
		{
			DestroyImmediate(this);
			return;
		}
	}

	/// <summary>
	/// Position at the end of the last full checkStunts run; the per-step travel distances are
	/// measured from it.
	/// </summary>
	public Vector3 lastCarPosition = Vector3.zero;

	private bool gotLastPosition;
	public bool jumpStuntActive;
	/// <summary>
	/// Sums horizontal distance, not time, covered while airborne outside temporary flight.
	/// </summary>
	private float jumpDistanceTimer;
	public bool glideStuntActive;
	/// <summary>
	/// Same sum for airborne travel during temporary flight.
	/// </summary>
	private float glideDistanceTimer;
	private float timeSinceWooHoo;
	/// <summary>
	/// Shared by jumps and glides, so MissionManager.notifyBigJump fires at most once per 8 seconds
	/// across both.
	/// </summary>
	private float lastWooHooTime;
	/// <summary>
	/// Car height on the last grounded step; big-air height is measured from it.
	/// </summary>
	private float jumpStartHeight;
	private float highestJumpHeight;
	private bool highJumpActive;
	/// <summary>
	/// Set on any airborne step, so that landing finishes stunt 2 once.
	/// </summary>
	private bool justInAir;
	private bool lastDrifting;
	private float currentDriftLength;
	private bool lastBoosting;
	private float currentBoostLength;
	private int vandalismCount;
	/// <summary>
	/// Seconds left in the current fence-hit streak; each hit restarts it at 1.4.
	/// </summary>
	private float vandalismTimer;

	// Use this for initialization
	void Start()
	{

		getValues();

		if(!enabled)
			return;

		// Only the player's car keeps this component.
		if(!myController.isAI)
		{
			Instance = this;
			sendToCamera();
		}
		else
			DestroyImmediate(this);
	}

		

	/// <summary>
	/// Queues this car's body and its dash and follow targets in the camera statics, then raises
	/// the flag that tells the camera to switch.
	/// </summary>
	public void sendToCamera()
	{
		CamSmoothFollow.nextCenterOfMass = GetComponent<Rigidbody>().transform;
		CameraSwitch.nextDashTarget = dashTarget;
		CameraSwitch.nextFollowTarget = followTarget;
		CamSmoothFollow.setNewTargetFlag(true);	
	}

	/// <summary>
	/// Runs from FixedUpdate. Stunt ids sent to SimpleBonusHandler: 0 jump, 1 big air, 2 flips,
	/// rolls and landings, 3 drift, 4 boost, 5 glide, 6 fence hits. registerStunt reports a running
	/// value, and finishedJump is called when that run ends.
	/// </summary>
	void checkStunts()
	{

		// Skipped while a reset cooldown runs, during which no stunt state or lastCarPosition
		// changes.
		if(carResetCooldown > 0.0)
			return;

		if(SimpleBonusHandler.Instance == null)
			return;

		if(!GameManager.levelWasSelected)
			return;

		// These totals are rechecked on every step, so setCheevieUnlocked is called again each
		// step for every tier already reached.
		if(CheevieManager.stat_distance >= 1000f)
		{
			CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.DRIVE_1);
		}

		if(CheevieManager.stat_distance >= 5000f)
		{
			CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.DRIVE_2);
		}

		if(CheevieManager.stat_distance >= 50000f)
		{
			CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.DRIVE_3);
		}

		if(CollectableManager.getCollCache(0) >= 10)
		{
			CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.COLLECT_1);
		}

		if(CollectableManager.getCollCache(0) >= 20)
		{
			CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.COLLECT_2);
		}

		if(CollectableManager.getCollCache(0) >= 50)
		{
			CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.COLLECT_3);
		}

		if(CollectableManager.getCollCache(0) >= 100)
		{
			CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.COLLECT_4);
		}

		// The first run seeds lastCarPosition, so the first step measures zero travel.
		if(!gotLastPosition)
		{
			lastCarPosition = thisTransform.position;
			gotLastPosition = true;
		}

		Vector3 diff = thisTransform.position - lastCarPosition;
		// Zeroing y keeps only horizontal travel, so climbing or falling adds nothing.
		diff.Scale(new Vector3(1,0,1));

		float distance = diff.magnitude;
		// A step longer than 40 units is treated as a jump in position rather than driving, and
		// counts as zero.
		if(distance > 40.0f)
			distance = 0.0f;

		CheevieManager.stat_distance += distance;

		// Reading clears the shared flag, so a restore is seen by one step only. While true, it
		// ends drifts, boosts, jumps and glides and clears both flip trackers.
		bool hasCrashed = mobileHUD_handler.pendingRestore;
		mobileHUD_handler.pendingRestore = false;
		
		// Airborne means all four wheels report not grounded.
		bool[] grounded = myController.checkWheelsGrounded();
		bool isInAir = ( !grounded[0] && !grounded[1] && !grounded[2] && !grounded[3] );
		bool isTouchingTheGround = ( grounded[0] || grounded[1] || grounded[2] || grounded[3] );


		/*** Vandalism ***/
		if(FenceCollider.pendingHit)
		{
			// Each fence hit restarts the 1.4 s window and reports the running count.
			vandalismTimer = 1.4f;
			vandalismCount++;
			FenceCollider.pendingHit = false;

			SimpleBonusHandler.Instance.registerStunt(6, vandalismCount, false);
		}

		// When the window runs out the streak ends: 10 hits unlock the first tier, 15 the second,
		// then the count resets. Example: 12 hits, each less than 1.4 s after the last, end as one
		// streak of 12.
		if(vandalismTimer > 0.0f)
		{

			vandalismTimer -= Time.fixedDeltaTime;
			if(vandalismTimer <= 0.0f)
			{

				if(vandalismCount >= 10)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.VANDALISM_1);
				}

				if(vandalismCount >= 15)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.VANDALISM_2);
				}


				SimpleBonusHandler.Instance.finishedJump(6);

				vandalismTimer = 0.0f;
				vandalismCount = 0;
			}
		}

		/*** Driving ***/

		bool isDrifting = myController.drifting;
		
		// A drift run starts from zero on its first step and reports its running length.
		if(!hasCrashed && isDrifting)
		{
			if(isDrifting && !lastDrifting)
			{
				currentDriftLength = 0.0f;
			}

			// Unlike distance, this uses full 3D travel with no 40-unit cap.
			currentDriftLength += ( thisTransform.position - lastCarPosition ).magnitude ;
			SimpleBonusHandler.Instance.registerStunt(3, currentDriftLength, false);
			
		}
		else
		{
			// On the step the drift ends or a restore interrupts it, tiers at 40, 60, 80 and 100
			// are checked before the run is closed.
			if(lastDrifting) //just finished drifting
			{
				if(currentDriftLength >= 40)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.DRIFT_1);
				}
					
				if(currentDriftLength >= 60)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.DRIFT_2);
				}
					
				if(currentDriftLength >= 80)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.DRIFT_3);
				}
					
				if(currentDriftLength >= 100)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.DRIFT_4);
				}

				SimpleBonusHandler.Instance.finishedJump(3);
			}
		}
		// Stored after the checks, so the next step can detect where a run starts and ends.
		lastDrifting = isDrifting;



		// Boost runs mirror drift runs, with tiers at 40, 80 and 100.
		bool isBoosting = myController.boosting;
		
		if(!hasCrashed && isBoosting)
		{
			if(isBoosting && !lastBoosting)
			{
				currentBoostLength = 0.0f;
			}
			
			currentBoostLength += ( thisTransform.position - lastCarPosition ).magnitude ;
			SimpleBonusHandler.Instance.registerStunt(4, currentBoostLength, false);
		}
		else
		{
			if(lastBoosting) //just finished boosting
			{
				if(currentBoostLength >= 40)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.BOOST_1);
				}
				
				if(currentBoostLength >= 80)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.BOOST_2);
				}
				
				if(currentBoostLength >= 100)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.BOOST_3);
				}
				
				SimpleBonusHandler.Instance.finishedJump(4);
			}
		}
		lastBoosting = isBoosting;


		// Normal jumps need all wheels off the ground, some speed and no temporary flight; glides
		// below use the same test but with temporary flight.
		if(isInAir && !hasCrashed && myController.body.velocity.magnitude > 0.01f && !myController.temporaryFlight)
		{

			jumpDistanceTimer += distance;

			// A jump becomes a stunt only after 15 units of horizontal air travel.
			jumpStuntActive = (jumpDistanceTimer > 15.0f);

			if(jumpStuntActive)
			{
				SimpleBonusHandler.Instance.registerStunt(0, jumpDistanceTimer, false);
			}
				
			// Beyond 25 units during a mission, a big jump is sent unless one was sent in the last
			// 8 seconds.
			if(jumpDistanceTimer > 25.0f)
			{

				if(MissionManager.currentMission != null)
				{
					timeSinceWooHoo = Time.time - lastWooHooTime;
					if(timeSinceWooHoo > 8.0f)
					{
						lastWooHooTime = Time.time;
						MissionManager.notifyBigJump();
					}
				}
			}
		}
		else
		{
			// Example: 18 units of air travel then landing closes stunt 0 but unlocks nothing,
			// since the first tier needs 20.
			if(jumpStuntActive)
			{
				if(jumpDistanceTimer >= 20.0f)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.JUMP_1);
				}
				
				if(jumpDistanceTimer >= 40.0f)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.JUMP_2);
				}
					
				SimpleBonusHandler.Instance.finishedJump(0);
				jumpStuntActive = false;
			}

			// The air distance restarts on any grounded, restored or stalled step, whether or not
			// a stunt was active.
			jumpDistanceTimer = 0.0f;
		}



		// Glides follow the jump rules, with stunt 5 and tiers at 100 and 200 units.
		if(isInAir && !hasCrashed && myController.body.velocity.magnitude > 0.01f && myController.temporaryFlight)
		{
			
			glideDistanceTimer += distance;
			
			glideStuntActive = (glideDistanceTimer > 15.0f);
			
			if(glideStuntActive)
			{
				SimpleBonusHandler.Instance.registerStunt(5, glideDistanceTimer, false);
			}
			
			if(glideDistanceTimer > 25.0f)
			{

				if(MissionManager.currentMission != null)
				{
					timeSinceWooHoo = Time.time - lastWooHooTime;
					if(timeSinceWooHoo > 8.0f)
					{
						lastWooHooTime = Time.time;
						MissionManager.notifyBigJump();
					}
				}
			}
		}
		else
		{
			if(glideStuntActive)
			{
				if(glideDistanceTimer >= 100.0f)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.FLY_1);
				}
				
				if(glideDistanceTimer >= 200.0f)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.FLY_2);
				}
				
				SimpleBonusHandler.Instance.finishedJump(5);
				glideStuntActive = false;
			}
			
			glideDistanceTimer = 0.0f;
		}



		if(isInAir && !hasCrashed)
		{
			justInAir = true;
			
			// Big air measures height above the takeoff point rather than distance.
			float currentJumpHeight = thisTransform.position.y - jumpStartHeight;
			
			// The run turns on once the car is more than 8 units above its takeoff height.
			if(currentJumpHeight > 8.0f || highestJumpHeight > 8.0f)
			{
				highJumpActive = true;
			}
			
			if(highJumpActive)
			{
				// Keeps the highest point reached; when the player's car can fly, it follows the
				// current height instead, so it can also fall.
				if(currentJumpHeight > highestJumpHeight || ( (Motorcycle_Controller.playerCar != null) && Motorcycle_Controller.playerCar.canFly == true) )
					highestJumpHeight = currentJumpHeight;	
				
				SimpleBonusHandler.Instance.registerStunt(1, highestJumpHeight, false);
			}
		}
		else
		{
			if(highJumpActive)
			{
				highJumpActive = false;

				if(highestJumpHeight >= 10.0f)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.BIGAIR_1);
				}

				if(highestJumpHeight >= 20.0f)
				{
					CheevieManager.setCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.BIGAIR_2);
				}

				SimpleBonusHandler.Instance.finishedJump(1);
			}
			
			// While grounded, the takeoff height follows the car, so the next jump measures from
			// where the car left the ground.
			jumpStartHeight = thisTransform.position.y;
			highestJumpHeight = 0.0f;
			
			// Any airborne step, even a short hop, ends with stunt 2 finished on landing.
			if(justInAir)
			{
				justInAir = false;
				SimpleBonusHandler.Instance.finishedJump(2);
			}
			
		}


		// A restore cancels any half-done flip, so it earns nothing.
		if(hasCrashed)
			flipPos = 0;

		// Level pitch is under 35 or at least 270 degrees. A flip counts when the car leaves level
		// in one flipped state and returns in the other: 1→3→2 or 2→4→1. Example: pitching past 35
		// while upright (3), then returning level with roll between 140 and 220, registers stunt
		// 2.
		if(m_Car.transform.eulerAngles.x < 35.0f && !flipped || (m_Car.transform.eulerAngles.x >= 270.0f && !flipped && !hasCrashed))
		{
			if(flipPos == 4)
				SimpleBonusHandler.Instance.registerStunt(2, 1, false);
			flipPos = 1;
		}
		else if( (m_Car.transform.eulerAngles.x < 35.0f && flipped) || (m_Car.transform.eulerAngles.x >= 270.0f && flipped ) )
		{
			if(flipPos == 3)
				SimpleBonusHandler.Instance.registerStunt(2, 1, false);
			flipPos = 2;
		}
		else
		{
			// While pitched steeply the roll tracker is cleared, so roll progress cannot carry
			// across a steep pitch.
			barrelRollPos = 0;

			if(flipPos == 1)
				flipPos = 3;
			else if(flipPos == 2)
				flipPos = 4;
		}

		if(hasCrashed)
			barrelRollPos = 0;

		// Example: rolling from z 0 (1) through 180 (3) to 300 sets 2, and because it came from 3
		// it registers stunt 2; the opposite path 2→4→1 also counts.
		if(m_Car.transform.eulerAngles.z < 140.0f)
		{
			flipped = false;
			if(barrelRollPos == 4)
				SimpleBonusHandler.Instance.registerStunt(2, 1, false);
			barrelRollPos = 1;
		}
		else if(m_Car.transform.eulerAngles.z > 220.0f)
		{
			flipped = false;
			if(barrelRollPos == 3)
				SimpleBonusHandler.Instance.registerStunt(2, 1, false);
			barrelRollPos = 2;
		}
		else
		{
			// Upside down also marks the car flipped for the next step's pitch check.
			flipped = true;
			if(barrelRollPos == 1)
				barrelRollPos = 3;
			else if(barrelRollPos == 2)
				barrelRollPos = 4;
		}

		// Saved last, so the next step's distances cover exactly one physics step.
		lastCarPosition = thisTransform.position;

	}

	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime equals the fixed step, so the cooldown counts down in
	/// seconds before checkStunts reads it.
	/// </summary>
	void FixedUpdate()
	{
		carResetCooldown -= Time.deltaTime;
		checkStunts();
	}

	// Update is called once per frame
	void Update()
	{
		//Check control inputs
		m_bBrakeRelease = SendInput(m_Car, false, m_bBrakeRelease);
	}

	/// <summary>
	/// Records whether the latest setKey call came from a joypad.
	/// </summary>
	public bool lastKeyWasJoypad;

	#region UTILITY METHODS
	
	//Basics
	static public Vector3 getLocalRadians(Quaternion rotation)
	{
		// Builds three angles in radians from atan2 and asin terms of the quaternion's components
		// and packs them as (yaw, pitch, roll); roll comes from asin, so it stays within ±π/2.
		float yaw, pitch, roll;
		
		yaw = Mathf.Atan2(2.0f * rotation.x * rotation.w  - 2.0f * rotation.y * rotation.z, 1.0f - 2.0f * rotation.x * rotation.x - 2.0f * rotation.z * rotation.z);
		pitch = Mathf.Atan2(2*rotation.y*rotation.w - 2 * rotation.x * rotation.z, 1 - 2*rotation.y*rotation.y - 2*rotation.z*rotation.z);
		roll = Mathf.Asin(2*rotation.x*rotation.y + 2*rotation.z*rotation.w);
		
		return new Vector3(yaw, pitch, roll);
	}
	
	static public Vector3 getLocalDegrees(Quaternion rotation)
	{
		// Same angles as getLocalRadians, each converted to degrees.
		Vector3 eulerRotation = getLocalRadians(rotation);
		return new Vector3(eulerRotation.x * Mathf.Rad2Deg, eulerRotation.y * Mathf.Rad2Deg, eulerRotation.z * Mathf.Rad2Deg );
	}
	
	/// <summary>
	/// Wraps any angle into (-180, 180]. Example: -370 gives -10, 190 gives -170, 360 gives 0.
	/// </summary>
	private float fixDegrees(float iVal)
	{
		float result = iVal;
		while(result < 0)
			result += 360;
		
		while(result > 360)
			result -= 360;
		
		if(result > 180)
			result -= 360;
		
		return result;
	}
	
	#endregion


	//Resets all motorcycle control values to false
	public void resetValues()
	{
		// Clears the HUD button states, so no held input survives a reset.
		leftButton = false;
		rightButton = false;
		forwardButton = false;
		backwardButton = false;
		handbrakeButton = false;
	}

	/// <summary>
	/// Seconds before stunt checks and another reset may run; FixedUpdate keeps counting it down
	/// below zero.
	/// </summary>
	private float carResetCooldown = 0.0f;

	/// <summary>
	/// With toStart the car moves to a restore or start point; otherwise it is righted where it
	/// stands.
	/// </summary>
	public void resetVehicle(bool toStart = false)
	{
		getValues();

		resetValues();

		// The camera and mission notices run even when the cooldown below blocks the actual reset.
		if(myController == Motorcycle_Controller.playerCar)
		{
			CamSmoothFollow.stuckInWater = false;
			MissionManager.notifyFlip();
			if(toStart)
			{
				CamSmoothFollow.setNewTargetFlag(false);
			}
		}

		if(carResetCooldown > 0.0f)
			return;

		CrashLogger.registerRestore(Screen_Manager.currentlyStunt ? 0 : 1, transform.position, transform.forward, transform.up, true);
		// 3 seconds after a move to a start point, half a second after righting in place.
		carResetCooldown = toStart ? 3 : 0.5f;

		if( toStart )
		{
			// Prefers the nearest restore point if LevelManager finds one, then the controller's
			// start position, then the CObject start.
			if (LevelManager.getNearestRestorePoint (transform.position))
				transform.position = LevelManager.lastRestorePoint;
			else if( myController != null)
				transform.position = myController.startPosition;
			else
				transform.position = GetComponent<CObject>().getStartPosition();
		}

		// Motion is zeroed and only yaw is kept, so the car faces the same way but stands level.
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		m_Car.transform.localEulerAngles = new Vector3(0, m_Car.transform.localEulerAngles.y, 0);
		// Lifts the car 1.6 units and shifts it 0.5 on x and z from where it was placed.
		m_Car.transform.position += new Vector3(0.5f, 1.6f, 0.5f);

		
		// Repair runs only if a VehicleDamage component is on the car.
		if(repairOnReset)
		{
			EVP.VehicleDamage damage = m_Car.GetComponent<EVP.VehicleDamage>();
			if(damage)
				damage.Repair();
		}

	}


	/// <summary>
	/// Read-only views of the HUD button states set through setKey.
	/// </summary>
	public bool isLeftDown			{ get { return leftButton; } }
	public bool isRightDown			{ get { return rightButton; } }
	public bool isForwardDown		{ get { return forwardButton; } }
	public bool isBackwardDown		{ get { return backwardButton; } }
	public bool isHandbrakedown		{ get { return handbrakeButton; } }

	//Called by the HUD input when a button has been toggled
	public void setKey(string key, bool state, bool inLastJoypad = false)
	{
		// Unknown key names change nothing except lastKeyWasJoypad.
		lastKeyWasJoypad = inLastJoypad;

		switch(key)
		{
			case "forward":		forwardButton = state;  break;
			case "backward":	backwardButton = state; break;
			case "left":		leftButton = state;		break;
			case "right":		rightButton = state;	break;
			case "handbrake":	handbrakeButton = state;break;
		}

	}
	
	/// <summary>
	/// Uses the velocity components along the car's forward and right axes, ignoring its up axis.
	/// Example: velocity (3,0,4) on a car facing +z gives √(4²+3²) = 5.
	/// </summary>
	public float getSpeed()
	{
		return new Vector2(Vector3.Dot(body.velocity, thisTransform.forward), Vector3.Dot(body.velocity, thisTransform.right)).magnitude;
	}

	/// <summary>
	/// In race mode, forward throttle is automatic and the backward button brakes.
	/// </summary>
	private bool useRaceControls;

	/// <summary>
	/// Called each frame from Update. It builds throttle, steer, brake and handbrake from several
	/// sources, later ones overriding earlier, and hands them to the controller; brakeRelease comes
	/// back unchanged.
	/// </summary>
	public bool SendInput(EVP.VehicleController Car, bool inRevRequiresStop, bool brakeRelease)
	{
		// Keyboard or gamepad axes give the base values: positive vertical is throttle, and
		// negative vertical becomes a 0–1 brake.
		float steer = Mathf.Clamp(Input.GetAxisRaw("Horizontal"), -1f, 1f);
		float accel = useRaceControls ? 1 : Mathf.Clamp01(Input.GetAxisRaw("Vertical"));
		float brake = useRaceControls ? 0 : Mathf.Abs(Mathf.Clamp(Input.GetAxisRaw("Vertical"), -1f, 0f));

		float handbrake = 0;

		// Any positive Jump axis calls useNos on the controller.
		if(Mathf.Clamp(Input.GetAxis("Jump"), 0, 1) > 0)
		{
			myController.useNos(false, false, false, false, false);
		}

		// With tilt steering on, any nonzero tilt (the dead zone is 0) replaces the axis steer
		// with the weighted tilt magnitude, signed by xPos.
		if(accelerometerControls)
		{
			if(TiltQuat.self != null)
			{
				float deadZone = 0.0f;

				if(TiltQuat.self.xPos < -deadZone)
					steer = -Mathf.Abs(TiltQuat.self.weightedXPos);

				if(TiltQuat.self.xPos > deadZone)
					steer = Mathf.Abs(TiltQuat.self.weightedXPos);
			}
		}
		else
		{
			// Without tilt, the left button beats the right, and either beats the axis.
			steer = leftButton ? -1 : rightButton ? 1 : steer;
		}
		
		handbrake = handbrakeButton ? 1 : handbrake;

		// Race mode holds the car on the handbrake during the intro and begin states. Otherwise
		// throttle stays full and the backward button adds full brake, which the split below turns
		// into braking or reverse.
		if(useRaceControls)
		{
			if(RaceManager.currentRace != null)
			{
				if(RaceManager.currentRace.myState == RaceHandler.RaceState.INTRO  ||
				   RaceManager.currentRace.myState == RaceHandler.RaceState.BEGIN)
				{
					accel = 0;
					brake = 0;
					handbrake = 1;
				}
				else
				{
					accel = !backwardButton ? 1 : accel;
					brake = backwardButton ? 1 : brake;
				}
			}
			else
			{
				accel = !backwardButton ? 1 : accel;
				brake = backwardButton ? 1 : brake;
			}
		}
		else
		{
			accel = forwardButton ? 1 : accel;
			brake = backwardButton ? 1 : brake;
		}

		// Only speed along the car's forward axis decides between braking and reversing.
		float localSpeed = Vector3.Dot(body.velocity, body.transform.forward);
		float angularMag = body.angularVelocity.magnitude;

		float sentAccel = accel;
		float sentBrake = brake;
		// Moving forward faster than 0.1, any brake cancels throttle.
		if(localSpeed > 0.1f)
		{
			//You're using the brakes!
			if(brake > 0)
			{
				sentBrake = brake;
				sentAccel = 0;
			}
			else
			{
				sentAccel = accel;
				sentBrake = 0;
			}
		}
		else
		{
			// When slow or rolling back, brake becomes reverse throttle. Example: stopped with a
			// vertical axis of -0.6 sends accel -0.6 and brake 0.
			if(brake > 0)
			{

				sentBrake = 0;
				sentAccel = -brake;

			}
			else
			{
				sentBrake = 0;
				sentAccel = accel;
			}
		}


		// In the garage or outside gameplay, all driving input is zeroed and the handbrake is
		// held.
		if(GameManager.playerInGarage || !GameManager.playerInGame)
		{
			sentAccel = 0.0f;
			sentBrake = 0.0f;
			steer = 0.0f;
			handbrake = 1.0f;
		}

		myController.setValues(sentAccel, steer, sentBrake, handbrake);
		
		return brakeRelease;
	}

	/// <summary>
	/// Returns the bearing to a point relative to the car's heading, as a fraction of a full turn
	/// in (-0.5, 0.5]. Example: a point straight along +x from a car with yaw 0 gives atan2(1,0) =
	/// 90°, so 0.25.
	/// </summary>
	private float relativeAngleToPoint(Vector3 point)
	{

		Vector3 diff = point - transform.position;
		float result = Mathf.Atan2(diff.x, diff.z) * Mathf.Rad2Deg;

		result -= transform.eulerAngles.y;

		result = fixAngle(result);

		return result / 360.0f;
	}

	/// <summary>
	/// Same wrap into (-180, 180] as fixDegrees, with the loops in the opposite order.
	/// </summary>
	private float fixAngle(float angle)
	{
		while(angle > 360)
			angle -= 360;

		while(angle < 0)
			angle += 360;

		if(angle > 180)
			angle -= 360;

		return angle;
	}
}
