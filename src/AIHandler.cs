/*
 * Drives an AI vehicle once per physics step. It picks a destination from a chase mission, an
 * override target or the traffic waypoints, and calculates a NavMesh path to it. It reduces that
 * path to two steering points, point1 and point2, then turns them into wanted steering, speed,
 * brake and handbrake values for the Motorcycle_Controller. updateReason works as a request flag:
 * triggers, recovery and the stall and heading watchdogs set it, and FixedUpdate consumes it to
 * refresh the destination. OnTriggerEnter queues collision packets, which ProcessTriggers turns
 * into obstacle flags and clears on every step. Awake must run before Start, because Start uses
 * the Rigidbody that Awake caches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class AIHandler : MonoBehaviour
{

    /// <summary>
    /// Shared by every instance; when true, all path and destination methods return at once, though
    /// FixedUpdate still computes and sends control values.
    /// </summary>
    public static bool disableEverything = false;

    /// <summary>
    /// Only the absolute local forward (z) distance is kept, so a point level with the car but off
    /// to its side still counts as near.
    /// </summary>
    public float vDistanceToNextPoint;
    public float vDistanceToDestination;
    bool cornerOne;
    bool cornerTwo;
    /// <summary>
    /// Thresholds are set in getPathPoints: nearPoint1 under 4 units, slowPoint1 under 8 units,
    /// nearDestination under 3 units of forward distance.
    /// </summary>
    bool nearPoint1 = false;
	bool slowPoint1 = false;
	bool nearDestination = false;

    /// <summary>
    /// Filled by OnTriggerEnter and emptied at the end of every ProcessTriggers call, so a packet
    /// affects steering for at most one step.
    /// </summary>
    public List<CollisionPacket> collisionPackets;

	/// <summary>
	/// When true, the NavMeshAgent is disabled, every path method returns early and onMesh is
	/// forced true.
	/// </summary>
	public bool simpleWaypointFollower = false;
	public bool playerTeam;
	// reason for updates
	public enum reasonType {init, nearCorner, recover, completed, targetMoved, dontupdate, dontWantToTurn, reverseFinished, onMesh, offMesh, onlyRepath, offMeshRepath, offMeshNoPath, timedRepath, water };
    // useful references
    private Motorcycle_Controller _myController;
    /// <summary>
    /// When set, and no chase mission is running, each destination refresh copies this target's
    /// position into StoredDestination and AfterDestination.
    /// </summary>
    [HideInInspector]
	public MissionTarget overrideTarget;
	/// <summary>
	/// A parked car sends full brake and handbrake with zero speed and steering, and skips all
	/// pathing.
	/// </summary>
	public bool parked = false;
    public NavMeshAgent NavAgent;
    public AIGPSHandler NavGPS;
    private EVP.VehicleController CarControlScript;
    public BikeControl bikeScript;
    /// <summary>
    /// Filled by recalcPath. Index 0 is the path start, so getPathPoints reads the corners from
    /// index 1 on.
    /// </summary>
    [HideInInspector]
    public NavMeshPath StoredPath;
    public bool isReversing;
    /// <summary>
    /// Seconds spent moving less than about 0.045 units per step; above 1.44 it can start a
    /// reverse, above 4 it triggers RecoverVehicle.
    /// </summary>
    public float noMoveTime;
	/// <summary>
	/// Accumulates while point1 is more than 0.4 of a turn (144 degrees) off the heading and halves
	/// on every other step.
	/// </summary>
	public float cornerBehindTime = 0;
    /// <summary>
    /// Grows while grounded and off the mesh, halves otherwise, and is reset to 0 once it passes 8
    /// seconds.
    /// </summary>
    public float offMeshTime;
	// what's the next thing on our path
    public Vector3 StoredDestination = Vector3.zero;
    /// <summary>
    /// Updated by getRandomPath only when the new destination differs from the current one.
    /// </summary>
    public Vector3 PreviousDestination = Vector3.zero;
    public Vector3 AfterDestination = Vector3.zero;

	private Transform _transform;

	private Vector3 InitialPosition;
	private Vector3 InitialRotation;

	private bool gotStartPos = false;

    /// <summary>
    /// Starts at init (the first enum member), so the first on-mesh FixedUpdate always refreshes
    /// the destination; dontupdate means no request is pending.
    /// </summary>
    public reasonType _updateReason;
    public bool onMesh;
    public bool lastOnMehsh;
    /// <summary>
    /// The previous step's onMesh, compared in FixedUpdate to repath when the car enters or leaves
    /// the mesh.
    /// </summary>
    public bool lastOnMesh;
    
    // how long we need to reverse for
    public float _reverseTime = -1;
    /// <summary>
    /// -1 means not reversing. Setting it to 2.6 starts a reverse that counts down to -1, so it
    /// lasts 3.6 seconds. _timeSinceReverse holds -1 during a reverse and counts up afterwards.
    /// </summary>
    public float _timeSinceReverse = -1;
    public Vector3 lastNoMovePosition = Vector3.zero;
    /// <summary>
    /// Time of the last turn-type recovery; a second stall within 8 seconds of it makes
    /// RecoverVehicle reset the position instead.
    /// </summary>
    private float lastRestoredTime = -1;
    /// <summary>
    /// Scales the direct yaw rotation applied to the transform in FixedUpdate's artificial
    /// steering.
    /// </summary>
    public float artificialTurnForce = 200;
    public float artificialTurnThresh = 1600;

    // loose enough where he'll run into everything
    public float m_AI_avoidance_check_side_distance = 5.0f;
    /// <summary>
    /// The obstacle zones in processColliderPacket derive from this value: ahead |z| &lt; 3.6,
    /// front 2.4 to 15, behind -9 to -3.6.
    /// </summary>
    float m_AI_avoidance_check_forward_distance = 6.0f;
    public float m_AI_player_distance_threshold = 10.0f;
    public bool aggressiveDriving = true;
	
	//the AI will always turn to face the next waypoint. However, if the waypoint isn't within this range, instead try new ones
    public float minAcceptablePathAngle = 0.28f;

    // where am i?
	public int initialWaypoint;
    /// <summary>
    /// Advanced after each nearCorner refresh and restored to initialWaypoint on a position reset.
    /// </summary>
    public int currentWaypoint;
    public int currentGroup;

    /// <summary>
    /// The four wanted values are rebuilt from zero on every FixedUpdate and clamped only in
    /// UpdateVehicleValues.
    /// </summary>
    public float _WantedAngle;
    public float _WantedSpeed;
    public float WantedHandbrake;
	public float _WantedBrake;
    /// <summary>
    /// Position at the end of the previous step, used to derive relativeVelocity.
    /// </summary>
    Vector3 lastPosition = Vector3.zero;
    /// <summary>
    /// Reports false until Start has found the controller.
    /// </summary>
    public bool IsVehicleDestroyed
    { get {
            if (_myController == null)
                return false;

            return _myController.carHealth <= 0;
        } }

	
    // ways to interact with the car
    public reasonType updateReason
    {
        get { return _updateReason;  }
        set {
            // Logs every request except the dontupdate reset, and only in debug mode.
            _updateReason = value; if (debugMode && value != reasonType.dontupdate) Debug.Log("Update Reason: " + _updateReason);
        }
    }
    public float WantedAngle {
        get { return _WantedAngle; }
        set { _WantedAngle = value; }
    }
    public float WantedSpeed {
        get { return _WantedSpeed; }
        set { _WantedSpeed = value; }
    }
    
    public float WantedBrake {
        get { return _WantedBrake; }
        set { _WantedBrake = value; }
    }

    // helper
    public float dotAngleBetweenWaypoints = 0;
    UnityEngine.AI.NavMeshHit sampledHitPosition;

    private Rigidbody _body;

    /// <summary>
    /// Partial or invalid paths fail this check, so getPathPoints and the watchdogs leave them
    /// alone.
    /// </summary>
    bool validState
    {
        get
        {
            return !NavAgent.pathPending && NavAgent.pathStatus == (NavMeshPathStatus.PathComplete);
        }
    }

    // unrest fix
    bool unrestrainedCar = false;
    /// <summary>
    /// Counts recalcPath calls.
    /// </summary>
    int recalcCount = 0;
    /// <summary>
    /// _body is cached here because Start zeroes its velocity.
    /// </summary>
    void Awake()
    {
        if (!unrestrainedCar)
        {
            unrestrainedCar = true;
            _body = GetComponent<Rigidbody>();
            _body.constraints = RigidbodyConstraints.None;
        }
    }

    // Use this for initialization
    void Start()
    {
		// The initial pose stored here is where RecoverVehicle sends the car on a non-aggressive
		// reset.
		_transform = transform;
		isReversing = false;
		StoredDestination = new Vector3(0, 0, 0); 
		AfterDestination = new Vector3(0, 0, 0);

        _body.velocity = Vector3.zero;
        _body.angularVelocity = Vector3.zero;
		InitialPosition = transform.position;
		InitialRotation = transform.localEulerAngles;
        _myController = GetComponent<Motorcycle_Controller>();
        CarControlScript = GetComponent<EVP.VehicleController>();

        StoredPath = new NavMeshPath();
        
        // Start sets the radius before checking simpleWaypointFollower, so NavAgent must be
        // assigned even for waypoint followers.
        NavAgent.radius = 6;

        if (simpleWaypointFollower)
        {
            NavAgent.enabled = false;
        }
    }

    /// <summary>
    /// Recalculates the path to the current destination and rereads the steering points; it is
    /// skipped for waypoint followers and when disableEverything is set.
    /// </summary>
    public void forceRepath(reasonType inReason)
    {
		if (disableEverything)
            return;

		if (simpleWaypointFollower)
			return;
		recalcPath();
		getPathPoints();
    }

	/// <summary>
	/// The car is moved by physics rather than by the agent. Warping the agent to the car first
	/// makes CalculatePath start from where the car really is.
	/// </summary>
	void recalcPath()
    {
		if (disableEverything)
			return;

		if (simpleWaypointFollower)
			return;

		recalcCount++;
		NavAgent.Warp(_transform.position);
		NavAgent.CalculatePath(StoredDestination, StoredPath);
		if (NavGPS != null)
			NavGPS.DrawLines = true;
		if (NavGPS != null && debugMode)
			NavGPS.SetDestination(StoredDestination);
	}

    /// <summary>
    /// Repeats recalcPath's GPS display step without calculating a path.
    /// </summary>
    void doLines()
    {
		if (NavGPS != null)
			NavGPS.DrawLines = true;
		if (NavGPS != null && debugMode)
			NavGPS.SetDestination(StoredDestination);
	}

    /// <summary>
    /// Shared steering targets, written by getPathPoints and FixedUpdate and read by steering,
    /// braking, tryNewPath and RecoverVehicle.
    /// </summary>
    Vector3 point1 = Vector3.zero;
    Vector3 point2 = Vector3.zero;

    /// <summary>
    /// The points change only when the path is complete and the car is on the mesh; otherwise they
    /// keep the values FixedUpdate set just before the call. The corner flags are cleared either
    /// way.
    /// </summary>
    void getPathPoints()
    {
		if (disableEverything)
			return;

        cornerOne = false;
        cornerTwo = false;
        if (validState && StoredPath != null && StoredPath.corners.Length > 0 && onMesh)
        {

            // The loop only records whether at least two and at least three corners exist.
            for (int i = 0; i < StoredPath.corners.Length; i++)
            {
                if (i == 1)
                    cornerOne = true;
                if (i == 2)
                    cornerTwo = true;
            }


            // two corners
            if (cornerOne && cornerTwo && StoredPath.corners.Length >= 3)
            {
                point1 = StoredPath.corners[1];
                point2 = StoredPath.corners[2];
            }
            else if (cornerOne && !cornerTwo)
            {
                // if we're ONLY at one corner, then drive right at the destination
                point1 = StoredPath.corners[1];
                // With exactly two corners, the steering points are corner 1 and then the
                // destination itself.
                point2 = StoredDestination;
            }
            else
            {
                // With a single corner (the start), both steering points come from the destination
                // pair.
                point1 = StoredDestination;
                point2 = AfterDestination;
            }
        }

        // blech offmesh fix
        NavMeshHit temporaryNavMeshHit;
		// After more than a second off the mesh while grounded, the car aims at the nearest mesh
		// point within 2.8 units. Setting both corner flags makes the braking code treat it as a
		// corner.
		if (offMeshTime > 1.0f  && _myController.isGrounded && UnityEngine.AI.NavMesh.SamplePosition(_transform.position, out temporaryNavMeshHit, 2.8f, UnityEngine.AI.NavMesh.AllAreas))
        {
            point1 = temporaryNavMeshHit.position;
            point2 = temporaryNavMeshHit.position;
            cornerOne = true;
            cornerTwo = true;
        }


        // Distances are measured in local space, so they are forward distances from the car rather
        // than straight-line distances.
        vDistanceToNextPoint = Mathf.Abs(_transform.InverseTransformPoint(point1).z);
        nearPoint1 = vDistanceToNextPoint < 4.0f;
		slowPoint1 = vDistanceToNextPoint < (8.0f);
        vDistanceToDestination = Mathf.Abs(_transform.InverseTransformPoint(StoredDestination).z);
        nearDestination = vDistanceToDestination < 3.0f;

		// recalc the stored destination to drive to the next bit of road, which will of course... dynamically update.
		float angToPoint2 = relativeAngleToPoint(point2);
		// Shifts both points sideways, away from the side point2 is on. For example, 0.05 of a
		// turn to the right gives -1.4, moving both points 1.4 units to the car's left. The offset
		// is capped at 2 units.
		if (angToPoint2 != 0 && onMesh)
        {
            angToPoint2 *= -28;
            if (Mathf.Abs(angToPoint2) > 2)
				angToPoint2 = 2 * Mathf.Sign(angToPoint2);
			point1 += transform.right * angToPoint2;
            point2 += transform.right * angToPoint2;
        }

		// same hack for offmesh
		if (angToPoint2 != 0 && offMeshTime > 1.0f && offMeshTime < 2.4 && !nearDestination && _myController != null && _myController.isGrounded)
		{
			// Off-mesh variant: the angle is scaled by +28 and capped at 6, and point1 is placed
			// that far along both right and forward. A raw 0.1 gives 2.8 units right and 2.8
			// ahead; a negative angle puts the point behind as well as to the left.
			angToPoint2 *= 28;
			if (Mathf.Abs(angToPoint2) > 6)
				angToPoint2 = 6 * Mathf.Sign(angToPoint2);
			point1 = transform.position + transform.right * angToPoint2 + transform.forward * angToPoint2;
		}
	}

    /// <summary>
    /// Tries up to ten times to find a path whose first steering point is within 0.2 of a turn (72
    /// degrees) of the heading. A new destination is drawn only during a mission, so outside one
    /// every try repeats the same path. If all ten tries are declined, the last path stays in use.
    /// </summary>
    public void tryNewPath(reasonType inReason)
    {
		if (disableEverything)
			return;

		if (simpleWaypointFollower)
			return;

		if (debugMode)
			Debug.LogError("TryNewPath: " + inReason);
		for (int i = 0; i < 10; i++)
        {
            if (MissionManager.currentMission != null)
            {
                getRandomPath(inReason);
            }
            recalcPath();
            getPathPoints();
            float ang = relativeAngleToPoint(point1);
            minAcceptablePathAngle = 0.2f;
            if (Mathf.Abs(ang) > minAcceptablePathAngle)
			{
                if (debugMode)
					Debug.LogError("DECLINING waypoint on try..." + i + " ( " + this + " ) " + cornerOne + " " + cornerTwo + " a=" + ang);
                if (debugMode)
                    Debug.LogError("Ang = " + ang);
                if (debugMode)
                    debugCube(point1, "NO GO " + i);
                if (debugMode)
                    debugCube(StoredDestination, "NO GOEND " + i);

				// Upgrading the reason makes the following getRandomPath calls always choose a
				// random nearby waypoint.
				if (inReason == reasonType.nearCorner)
				{
                    if (debugMode)
                        Debug.Log("Upgrading to noturn on try 1 " + i);
                    inReason = reasonType.dontWantToTurn;
                }
            }
            else
            {
				if (debugMode)
					Debug.LogError("Accepted waypoint on try..." + i + " ( " + this + " ) " + cornerOne + " " + cornerTwo + " a=" + ang);

            if (debugMode)
					Debug.LogError("Ang = " + ang);
                if (debugMode && i > 2)
                    debugCube(point1, "ACCEPT");
                break;
            }
        }
    }

	/// <summary>
	/// Spawns a named marker cube; making its collider a trigger keeps it from blocking vehicles.
	/// </summary>
	void debugCube(Vector3 inPos, string inVal)
    {
		GameObject myCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
		myCube.transform.position = inPos;
        myCube.name = inVal;

		BoxCollider bc = myCube.GetComponent<BoxCollider>();
		bc.isTrigger = true;
	}

    /// <summary>
    /// Assumes a current mission exists, which both callers check. The default is the mission's
    /// chase waypoint for currentWaypoint.
    /// </summary>
    void getRandomPath(reasonType inReason)
    {
		if (disableEverything)
			return;

		if (simpleWaypointFollower)
			return;

		Vector3 newStore = MissionManager.currentMission.getChaseWaypoint(currentWaypoint).position;
		float useRandomValue = UnityEngine.Random.value;
		// Recover, reverse-finished and no-turn requests force the random branch whenever
		// currentWaypoint is above 1; otherwise that branch has a 20 percent chance.
		if (inReason == reasonType.recover || inReason == reasonType.reverseFinished || inReason == reasonType.dontWantToTurn)
			useRandomValue = 1.0f;
        if (currentWaypoint > 1 && useRandomValue > 0.8f)
		{
            newStore = SimpleTrafficSpawner.GetRandomWaypoint(_transform.position, 10);
            if (debugMode && inReason == reasonType.dontWantToTurn)
                debugCube(newStore, "NOTURN THING");
        }
        if (newStore != StoredDestination)
            PreviousDestination = StoredDestination;
        StoredDestination = newStore;

            // AfterDestination is set to the same point, so single-corner paths steer at one point
            // twice.
            AfterDestination = newStore;
    }

	/// <summary>
	/// Nothing is computed until a player car exists, though the frame counter still advances.
	/// </summary>
	void FixedUpdate()
    {
        fixedFramesCounter++;
		if (Motorcycle_Controller.playerCar == null)
			return;

        if (parked)
        {
            WantedAngle = 0;
            WantedBrake = 1;
            WantedHandbrake = 1;
            WantedSpeed = 0;
            UpdateVehicleValues();
            return;
        }

        // Runs once, on the first unparked step.
        if (!gotStartPos)
        {
            gotStartPos = true;
            if (!simpleWaypointFollower)
                NavAgent.autoRepath = true;
        }

        WantedAngle = 0;
		WantedSpeed = 0;
		WantedHandbrake = 0;
		WantedBrake = 0;
		// Squared displacement divided by the step time, not a true speed. Moving 0.5 units in a
		// 0.02 step gives 0.25 / 0.02 = 12.5.
		float relativeVelocity = (lastPosition - _transform.position).sqrMagnitude / Time.fixedDeltaTime;
        // Forward component of the velocity in local space; below -0.1 the car is rolling
        // backwards, and the steering sign is flipped near the end of the step.
        float xComponent = transform.InverseTransformVector(_body.velocity).z;
        isReversing = _reverseTime > -1;
		bool doUpdates = false;
        // doUpdates is true while _timeSinceReverse is exactly -1 (during a reverse) and after it
        // passes 1. Counting up from -1 after a reverse, that takes about two seconds; after
        // RecoverVehicle sets it to 0, about one second.
        if (_timeSinceReverse > 1 || _timeSinceReverse == -1f)
            doUpdates = true;
        
        // find which direction we should go.
        cornerOne = false;
        cornerTwo = false;
        // These defaults apply whenever getPathPoints cannot use a valid path.
        point1 = StoredDestination;
        point2 = AfterDestination;

        if (simpleWaypointFollower)
            onMesh = true;
        else
        { 
            onMesh = UnityEngine.AI.NavMesh.SamplePosition(_transform.position, out sampledHitPosition, 1.0f, UnityEngine.AI.NavMesh.AllAreas);
            if (sampledHitPosition.position == new Vector3(0, 0, 0))
                onMesh = false;
        }
        getPathPoints();

		// Reaching the destination raises a nearCorner request, which also advances
		// currentWaypoint once it is handled.
		if (nearDestination && onMesh && !isReversing && doUpdates)
        {
			updateReason = reasonType.nearCorner;
        }


        // played block
        if (updateReason != reasonType.dontupdate && onMesh)
        {
            // The request is cleared before it is handled, so requests raised later in this step
            // (heading or off-mesh watchdogs) remain pending for the next step.
            var _lastUpdateReason = updateReason;
            updateReason = reasonType.dontupdate;

            if (MissionManager.currentMission != null && MissionManager.currentMission.chaseMode)
            {
                tryNewPath(_lastUpdateReason);
            }
            // check for target controller and see if we need to restore a new target if they moved
            else if (overrideTarget != null)
            {
                StoredDestination = overrideTarget.transform.position;
                AfterDestination = StoredDestination;
                recalcPath();
                getPathPoints();
            }
            else
            {
                // Traffic mode reads positions from the waypoint group. No path is calculated in
                // this branch; getPathPoints reads whatever StoredPath already holds.
                StoredDestination = SimpleTrafficSpawner.posForWaypoint(currentGroup, currentWaypoint);
                AfterDestination = SimpleTrafficSpawner.posForWaypoint(currentGroup, currentWaypoint + 1);
                if (!simpleWaypointFollower)
                    NavAgent.ResetPath();
                getPathPoints();
			}
			// Uses the original reason, so the local upgrade inside tryNewPath does not stop the
			// waypoint from advancing.
			if (_lastUpdateReason == reasonType.nearCorner)
                currentWaypoint++;
        }
        else if (onMesh && !isReversing && doUpdates && aggressiveDriving && fixedFramesCounter % 10 == 0)
        {
            // Runs on every tenth physics step when no request is pending; at a 0.02 second step
            // that is five times a second.
            forceRepath(reasonType.timedRepath);
        }


        if (validState && aggressiveDriving && !simpleWaypointFollower)
        {
            // if our corner is behind us for slightly too long, do a reset
            if (!isReversing && doUpdates && Mathf.Abs(relativeAngleToPoint(point1)) > 0.4f)
            {
                // 0.8 seconds of accumulated time with the corner behind the car requests a
                // no-turn repath.
                cornerBehindTime += Time.fixedDeltaTime;
                if (cornerBehindTime > 0.8f)
                {
                    updateReason = reasonType.dontWantToTurn;
                    cornerBehindTime = 0;
                }

            }
            else
            {
                cornerBehindTime *= 0.5f;

            }

            if (_myController.isGrounded)
            {
                if (!isReversing && doUpdates && !onMesh)
                {
                    // Between 1 and 8 seconds off the mesh, the path is recalculated on every
                    // step. Past 8 the timer restarts at 0, which is also the value the log then
                    // prints.
                    float beforeTime = offMeshTime;
                    offMeshTime += Time.fixedDeltaTime;
                    // condition #1 - we're off a mesh for a while, don't know what to do because we're stuck on a cliff, haha
                    if (offMeshTime > 1.0f)
                    {
                        if (offMeshTime > 8)
                        {
                            offMeshTime = 0;
                            if (debugMode)
                                Debug.Log("OFFMESH LONG " + offMeshTime);
                        }
                        else
                        {
                            if (debugMode && beforeTime <= 1.0f)
                                Debug.Log("OFFMESH SHORT");
                            forceRepath(reasonType.offMeshNoPath);
                        }
                    }
                }
                else
                {
                    offMeshTime *= 0.5f;
                }

                // Entering or leaving the mesh forces a repath. This check only runs when
                // grounded, on a valid path and in aggressive mode.
                if (onMesh != lastOnMesh)
                {
                    forceRepath(onMesh ? reasonType.onMesh : reasonType.offMesh);
                }
            }
        }

        // When the countdown reaches -1, the reverse ends, a new path is tried and the bike's gear
        // is reset.
        if (_reverseTime > -1)
        {
            _reverseTime -= Time.fixedDeltaTime;
            if (_reverseTime <= -1)
            {
                _reverseTime = -1;
                if (!simpleWaypointFollower)
                    tryNewPath(reasonType.reverseFinished);
				if (bikeScript)
					bikeScript.currentGear = 0;
            }
        }

        // Counts time since the last reverse, which feeds the doUpdates pause and the rule that
        // reverses are at least 4 seconds apart.
        if (_reverseTime == -1)
            _timeSinceReverse += Time.fixedDeltaTime;
        else
            _timeSinceReverse = -1;

        // weaving
        float pracAvoidanceMultiplier = 0.022f;
        if (aggressiveDriving)
            pracAvoidanceMultiplier *= 2;

        // Refreshes the six obstacle flags and empties the packet list.
        ProcessTriggers();
        bool playerInLine = false;
        if (Motorcycle_Controller.playerCar != null)
        {
            Vector3 pt = Motorcycle_Controller.playerCar._thisTransform.position;
            // are we close to the player?
            if ((pt - _transform.position).sqrMagnitude < 400.0f)
            {
                // The player counts as in line when within 20 units (400 squared) and inside a box
                // 5 units to either side and vertically, and 3 to 20 units ahead.
                Vector3 projectedLocation = _transform.InverseTransformPoint(pt);
                if ((Mathf.Abs(projectedLocation.x) < 5.0f &&
                     Mathf.Abs(projectedLocation.y) < 5.0f) &&
                    projectedLocation.z > 3.0f && projectedLocation.z < 20.0f)
                {
                    playerInLine = true;
                }
            }
        }

        // process the different logic for wanted angle
        if (!isReversing)
        {
            // Only one avoidance rule applies per step, checked in this order: player, sides,
            // front, behind.
            if (playerInLine)
            {
                // WantedAngle is still 0 at this point and Mathf.Sign(0) returns 1, so the player
                // nudge always goes in the positive direction.
                float leftRight = Mathf.Sign(WantedAngle);
                if (leftRight == 0)
                    leftRight = 1;
                WantedAngle += pracAvoidanceMultiplier * leftRight;
                // stop us moving too fast
                _myController.body.velocity *= 0.9f;
            }
            else if (obstacleLeft || obstacleRight)
                     {
                         if (obstacleLeft)
                             WantedAngle += pracAvoidanceMultiplier;
                         else if (obstacleRight)
                             WantedAngle += -pracAvoidanceMultiplier;

                     }

            else if (obstacleFrontLeft || obstacleFrontRight)
            {
                if (obstacleFrontLeft)
                    WantedAngle += pracAvoidanceMultiplier;
                else if (obstacleFrontRight)
                    WantedAngle += -pracAvoidanceMultiplier;
								
            }

            else if (obstacleBehindLeft)
                WantedAngle += pracAvoidanceMultiplier;
            else if (obstacleBehindRight)
                WantedAngle += -pracAvoidanceMultiplier;
        }
        else
        {
            // Reversing uses a fixed 0.84 throttle, which is negated near the end of the step.
            isReversing = true;

		
            WantedBrake = 0;
            WantedHandbrake = 0;
            WantedSpeed = 0.84f;

		}

        // COMPUTE ANGLE BETWEEN WAYPOINTS
        bool doDot = true;
        if (doDot)
        {
            Vector3 vehicleDir = (point2 - point1).normalized;
            vehicleDir.y = 0;
            Vector3 carDir = transform.forward;
            carDir.y = 0;
            Vector3 nextWaypointDir = (point1 - _transform.position).normalized;
            nextWaypointDir.y = 0;
            // Normalising before zeroing y makes this approximate on slopes.
            dotAngleBetweenWaypoints = 1 - Vector3.Dot(vehicleDir, carDir);
        }

        bool doBrake = true;
        if (doBrake)
        {
            float distanceToNextPointBrake = 0;
            float distanceToNextPointHandbrake = 0;
            // Clamped to at least 1 and then inverted, so it falls in (0, 1] and grows as point1
            // gets closer.
            float distancePoint1 = Mathf.Clamp(vDistanceToNextPoint, 1, float.PositiveInfinity);

            if (distancePoint1 < 1)
                distancePoint1 = 1;
            distancePoint1 = 1.0f / distancePoint1;
            float speedHack = relativeVelocity;
            if (speedHack < 1)
                speedHack = 1;
            speedHack = 1.0f / speedHack;

            // are we coming up to a corner? brake based on the angle between
            if (cornerOne && cornerTwo && slowPoint1)
                distanceToNextPointBrake += (dotAngleBetweenWaypoints * (distancePoint1) * relativeVelocity);
            // Brake grows with corner sharpness, nearness and relativeVelocity. For example, with
            // dot 0.5, distance 5 and velocity 12.5: 0.5 × 0.2 × 12.5 = 1.25, capped at 0.94 and
            // applied only above half speed.
            if (cornerOne && !cornerTwo && slowPoint1)
                distanceToNextPointBrake += ((distancePoint1) * relativeVelocity);

            if (distanceToNextPointBrake > 0 && _myController.speedPercentClampedAbs > 0.5f)
                WantedBrake += Mathf.Clamp(distanceToNextPointBrake, 0, 0.94f);

            // if the car is a bike, can we do the handbrake?
            if (bikeScript != null)
            {
				// Bikes get dot × 0.26 handbrake. Above 0.284 wanted angle, it instead pulses 1 on
				// every n-th frame, where n = floor(dot × 10); dot 0.35 gives a pulse on every
				// third frame.
				int condHack = 0;
				distanceToNextPointHandbrake = dotAngleBetweenWaypoints * 0.26f;
				if (Mathf.Abs(WantedAngle) > 0.284f)
				{
					condHack = Mathf.FloorToInt(dotAngleBetweenWaypoints*10);
					if (condHack > 0)
						distanceToNextPointHandbrake = ((fixedFramesCounter % condHack) == 0)?1:0;
				}
			}

			// Non-bike vehicles keep 0 here, so they never get a handbrake from this step.
			if (distanceToNextPointHandbrake > 0)
            {
                WantedHandbrake = distanceToNextPointHandbrake;
			}
        }


        bool doArtificialSteering = true;

        if (doArtificialSteering)
		{
            // Weights blend toward point2 as point1 nears: beyond 8 units it is 1.0 × pt1; from 4
            // to 8 units 0.8 × pt1 + 0.2 × pt2; under 4 units 0.6 × pt1 + 0.4 × pt2.
            float pt1Turn = relativeAngleToPoint(point1);
            float pt2Turn = relativeAngleToPoint(point2);

                float weight = pt1Turn;
				float handySteering = 1.0f;
				float dampMultiplier = 0;
                if ((slowPoint1 && !nearPoint1))
                {
                    handySteering = 0.8f;
                    dampMultiplier = 0.2f;
                }
                if ((slowPoint1 && nearPoint1))
				{
                    handySteering = 0.6f;
                    dampMultiplier = 0.4f;
                }



                weight = handySteering * pt1Turn + dampMultiplier * pt2Turn;

                WantedAngle += weight;

				if (doUpdates && !isReversing)
				{
					float speedHack = _myController.speedPercentClampedAbs;
					// Rotates the transform directly, bypassing the controller. With a 0.02 step,
					// pt1Turn 0.1, handySteering 1 and half speed: 0.02 × 0.1 × 200 × 6 × 0.5 =
					// 1.2 degrees per step.
					_transform.localEulerAngles += Vector3.up * Time.fixedDeltaTime * pt1Turn * artificialTurnForce *6*handySteering* speedHack;
				}
			}
		

		// No braking during the pause after a reverse or recovery.
		if (!doUpdates && WantedBrake > 0)
        {
            WantedBrake = 0;
        }

		if (!IsVehicleDestroyed)
		{
			// The agent's speed is used as the throttle and is later clamped to [-1, 1].
			if (!simpleWaypointFollower)
				WantedSpeed = NavAgent.speed;
			else
				WantedSpeed = 1.0f;

			// if we aren't moving, reset w.e.
			float distToLastNoMove = (lastNoMovePosition - transform.position).sqrMagnitude;
			// 0.002 squared is about 0.045 units of movement per step.
			if (distToLastNoMove < 0.0020f)
			{
				noMoveTime += Time.fixedDeltaTime;
				if (noMoveTime > 4.0f)
				{
					// A stall within 8 seconds of the last turn-type recovery forces a full
					// position reset. lastRestoredTime is then cleared, so the next stall turns
					// the car again.
					if (lastRestoredTime > -1 && Time.time < lastRestoredTime + 8)
					{
						lastRestoredTime = -1;
						RecoverVehicle(true, false);
					}
					else if (Mathf.Abs(relativeAngleToPoint(point1)) > 0.14f)
					{
						lastRestoredTime = Time.time;
						if (debugMode)
							Debug.Log("EDITOR: recover + no position (hill/flipme)");
						RecoverVehicle(false, true, transform.forward * -1.0f);
					}
					else
					{
						lastRestoredTime = Time.time;
						if (debugMode)
							Debug.Log("EDITOR: recover + no position (turnme)");
						RecoverVehicle(false, false, transform.forward);
						transform.LookAt(point1);
					}
				}

				// A reverse starts after 1.44 seconds stalled, provided the last one ended more
				// than 4 seconds ago.
				if (noMoveTime > 1.44f && !isReversing && _timeSinceReverse > 4)
				{
					_reverseTime = 2.6f;
				}
			}
			else
			{
				// Any movement resets the stall timer.
				noMoveTime = 0;
			}

			// keep track
			lastNoMovePosition = transform.position;
		}





        // reverse on AI, also reverse the angle
        if (isReversing)
            WantedSpeed *= -1;
        // Mirrors steering while rolling backwards, so the wheels still turn toward the target.
        if (xComponent < -0.1f)
        {
            WantedAngle *= -1;
        }
        lastPosition = _transform.position;
        // Saved for the next step's transition check.
        lastOnMesh = onMesh;

        UpdateVehicleValues();
    }

    /// <summary>
    /// EVP vehicles get a linear steering gain of 14 in aggressive mode. Other vehicles get a
    /// signed square curve that saturates quickly: 0.01 of a turn gives (0.28)² × 20 ≈ 1.57,
    /// clamped to 1.
    /// </summary>
    private void UpdateVehicleValues()
    {
        if (CarControlScript != null) // EVP
        {
            if (aggressiveDriving)
                WantedAngle *= steeringMultiplier;
			_myController.setValues(Mathf.Clamp(WantedSpeed, -1, 1), Mathf.Clamp(WantedAngle, -1, 1), Mathf.Clamp(WantedBrake, -1, 1), Mathf.Clamp(WantedHandbrake, -1, 1));
        }
        else
        {
            float steeringPower = Mathf.Pow(Mathf.Clamp(WantedAngle * 28, -1, 1), 2) * Mathf.Sign(WantedAngle);//28 brings to -1, 1 range

            // check if carisreversing
            if (isReversing == true)
            {
                // Gear 0 is used for reversing; any later forward step puts the controller back in
                // gear 1.
                _myController.gear = 0;
                WantedBrake = 0;
                WantedHandbrake = 0;

            }
            else if (_myController.gear == 0)
            {
                _myController.gear = 1;
            }

            _myController.setValues(Mathf.Clamp(WantedSpeed * 0.4f, -1, 1), Mathf.Clamp(steeringPower * 20, -1, 1), Mathf.Clamp01(WantedBrake), Mathf.Clamp01(WantedHandbrake));
        }
    }

    /// <summary>
    /// Wraps degrees into (-180, 180]: 370 becomes 10, and 270 becomes -90.
    /// </summary>
    float fixAngle(float inAngle)
    {
        while (inAngle > 360)
            inAngle -= 360;
        while (inAngle < 0)
            inAngle += 360;


        if (inAngle > 180)
            inAngle -= 360;

        return inAngle;
    }

    /// <summary>
    /// Returns the bearing in turns, between -0.5 and 0.5. Positive means clockwise seen from
    /// above; a point straight to the right of the car gives 0.25.
    /// </summary>
    float relativeAngleToPoint(Vector3 inPoint)
    {
        Vector3 dir = (inPoint - _transform.position);
        float direction = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
        direction -= _transform.eulerAngles.y;
        return fixAngle(direction) / 360.0f;
    }

    /// <summary>
    /// Drives the ten-step timed repath and the handbrake pulses.
    /// </summary>
    int fixedFramesCounter = 0;
	float steeringMultiplier = 14.0f;

	// debug stuff
	public void doDebug()
	{
		// Needs NavGPS to be assigned.
		NavGPS.doSub();
		debugMode = true;
	}
	public bool debugMode = false;


	/// <summary>
	/// Reset at the start of every ProcessTriggers call.
	/// </summary>
	bool obstacleLeft, obstacleRight, obstacleFrontLeft, obstacleFrontRight, obstacleBehindLeft, obstacleBehindRight;
    public void ProcessTriggers()
	{
        obstacleLeft = obstacleRight = obstacleFrontLeft = obstacleFrontRight = obstacleBehindLeft = obstacleBehindRight = false;

        // make sure the collisionPackets is initiated
		if (collisionPackets == null)
			collisionPackets = new List<CollisionPacket>();
        
        // cycle through and find all collision packets
		for (int i = collisionPackets.Count - 1; i >= 0; i--)
        {
            // Each packet is reduced to its collider's transform position.
            processColliderPacket(collisionPackets[i].worldCollider.transform.position, true);
        }
        
        // player
        if (Motorcycle_Controller.playerCar != null)
        {
            // The player's position is checked on every step, which is why OnTriggerEnter skips
            // the player's body.
            processColliderPacket(Motorcycle_Controller.playerCar._thisTransform.position, false);
        }

        // process all found logic and get rid of the packets, no longer needed
        // go ahead and clear them
        clearCollisionPackets();
    }

    /// <summary>
    /// Each packet's cleanup runs before the list is emptied.
    /// </summary>
    public void clearCollisionPackets()
    {
        if (collisionPackets != null)
        {
            for (int i = 0; i < collisionPackets.Count; i++)
            {
                collisionPackets[i].cleanup();
            }
            collisionPackets.Clear();
        }
    }

    public void processColliderPacket(Vector3 checkPos, bool isAI)
    {
        Vector3 projectedLocation = _transform.InverseTransformPoint(checkPos);

		float avoidance_check_forward_distance = m_AI_avoidance_check_forward_distance;
        // Anything more than 10 units away (100 squared, in local space) is ignored.
        if (projectedLocation.sqrMagnitude > 100)
            return;

        // figure out where the collider is
        if (Mathf.Abs(projectedLocation.y) < 6)
        {
            // directly ahead
            if (Mathf.Abs(projectedLocation.z) < avoidance_check_forward_distance * 0.6f)
            {
                // A collider at x = 0 counts as left. The ahead and front zones overlap from z 2.4
                // to 3.6, so a collider there can set two flags.
                if (projectedLocation.x > -m_AI_avoidance_check_side_distance && projectedLocation.x <= 0)
                {
					obstacleLeft = true;
				}
                if (projectedLocation.x < m_AI_avoidance_check_side_distance && projectedLocation.x > 0)
                {
					obstacleRight = true;
				}
            }

            if (projectedLocation.z > avoidance_check_forward_distance * 0.4f && projectedLocation.z < avoidance_check_forward_distance * 2.5f)
            {
                if (projectedLocation.x > -m_AI_avoidance_check_side_distance && projectedLocation.x <= 0)
                {
					obstacleFrontLeft = true;
				}
                if (projectedLocation.x > 0 && projectedLocation.x < m_AI_avoidance_check_side_distance)
                {
					obstacleFrontRight = true;
				}
            }
            if (projectedLocation.z < -(avoidance_check_forward_distance * 0.6f) && projectedLocation.z > -(avoidance_check_forward_distance * 1.5f))
            {
                if (projectedLocation.x > -m_AI_avoidance_check_side_distance && projectedLocation.x <= 0)
                {
					obstacleBehindLeft = true;
                }
                if (projectedLocation.x > 0 && projectedLocation.x < m_AI_avoidance_check_side_distance)
                {
					obstacleBehindRight = true;
                }
            }
        }
    }

    /// <summary>
    /// Resets the stall and reverse timers. Setting _timeSinceReverse to 0 suppresses updates and
    /// braking for about one second.
    /// </summary>
    public void RecoverVehicle(bool doResetPosition = false, bool doPoint = false, Vector3 forwardOverride = default(Vector3))
    {
        noMoveTime = 0;
        _reverseTime = -1;
        _timeSinceReverse = 0;
        if (doResetPosition)
        {
            transform.position = InitialPosition;
            transform.localEulerAngles = InitialRotation;
            currentWaypoint = initialWaypoint;

            // In aggressive mode, the car is placed 1 unit above StoredDestination facing point1.
            // Clearing doPoint sends control to the else branch below, which adds 180 degrees of
            // yaw after the LookAt.
            if (aggressiveDriving)
            {
                transform.position = StoredDestination + Vector3.up;
                transform.LookAt(point1);
                doPoint = false;
            }
            GetComponent<CVehicle>().hideBecauseOfRespawnRequired();
		}
        if (doPoint)
            transform.forward = forwardOverride;
        else
            transform.localEulerAngles += new Vector3(0, 180, 0);
        clearCollisionPackets();
        // The next on-mesh FixedUpdate refreshes the destination; during a mission this forces the
        // random waypoint branch.
        updateReason = reasonType.recover;
    }

    float roughAngleToCollider(Collider inCollider)
    {
        // Yaw difference in degrees, wrapped to (-180, 180].
        return fixAngle(inCollider.transform.eulerAngles.y - transform.eulerAngles.y);
    }

    // pressure plates for triggers
    public void OnTriggerEnter(Collider coll)
    {
        // Only AI-driven vehicles react. Water raises a request, and vehicle-tagged triggers from
        // other bodies become packets.
        if (coll == null)
            return;

        if (_myController == null)
            return;

        if (_myController.isAI == false)
            return;

        if (coll.CompareTag("Water"))
            updateReason = reasonType.water;

        if (coll.CompareTag("AIVehicle") || coll.CompareTag("CarTriggers"))
        {
            bool addPacket = true;

            // The car's own colliders and the player's body are excluded; the player is handled
            // separately in ProcessTriggers.
            if (coll.attachedRigidbody != null && coll.attachedRigidbody == _myController.body)
            {
                addPacket = false;
            }
            if (coll.attachedRigidbody != null && Motorcycle_Controller.playerCar != null && Motorcycle_Controller.playerCar.body == coll.attachedRigidbody)
            {
                addPacket = false;
            }

            if (addPacket)
            {
                collisionPackets.Add(new CollisionPacket(coll,false));
            }
        }
    }

    /// <summary>
    /// True only for the mission's first AI car.
    /// </summary>
    private bool isFirstChaseVehicle
    {
        get
        {
            if (MissionManager.currentMission != null && _myController == MissionManager.currentMission.getFirstAICar())
                return true;
            return false;
        }
    }

	// Find Euler difference angles.
	Vector3 EulerAnglesBetween(Quaternion From, Quaternion To)
	{
		// Euler components lie in [0, 360), so each difference lies in (-360, 360) and one
		// correction is enough. From 350 to 10: 10 - 350 = -340, plus 360, gives 20.
		Vector3 _diff = (To.eulerAngles - From.eulerAngles);

		// "Overflow" check >= 180.
		_diff.x += (_diff.x > 180) ? -360 : (_diff.x < -180) ? 360 : 0;
		_diff.y += (_diff.y > 180) ? -360 : (_diff.y < -180) ? 360 : 0;
		_diff.z += (_diff.z > 180) ? -360 : (_diff.z < -180) ? 360 : 0;

		return _diff;
	}
}
