/*
 * Exercises the traffic AI on the scene's AI car: which waypoint it heads for, its waypoint index,
 * and the throttle and steering it sets after runs of frames. Each test starts from the base
 * class's fresh scene, with Unity's random generator seeded to 7. Positions change only through
 * drive or through direct transform edits, so the frame counts below give the same outcome on
 * every run. Tests set the handler's fields or its update reason, then advance frames to see its
 * new choice.
 */
using UnityEngine;
using Xunit;

public class AITests : GameTest
{
	/// <summary>
	/// Read from the scene on every access rather than stored.
	/// </summary>
	Motorcycle_Controller car { get { return s.aiController; } }

	public AITests()
	{
		build();
		// The fixed seed keeps any random choice the AI makes the same between runs, and the exact
		// frame counts in these tests depend on that.
		Random.InitState(7);
	}

	/// <summary>Stands in for the vehicle physics: the car rolls ahead at its throttle.</summary>
	void drive(int steps)
	{
		for (int i = 0; i < steps; i++)
		{
			// Ten units per second per unit of throttle along the car's facing. With accel 1 and
			// 0.02 s frames that is 0.2 units a frame, so 200 steps cover about 40 units.
			car.body.velocity = s.aiCar.transform.forward * 10f * car.accel;
			frames(1);
		}
	}

	[Fact]
	public void TrafficCarDrivesToItsWaypointsInTurn()
	{
		// From its start at (40,0,0) the first destination is the corner at (40,0,40), with full
		// throttle and no steer.
		Assert.True(s.ai.StoredDestination == new Vector3(40, 0, 40));
		Assert.Equal((1f, 0f), (car.accel, car.steer));
		// About 40 units of driving bring the car near the first corner, so it moves on to
		// (40,0,80) and the index reads 2.
		drive(200);
		Assert.True(s.aiCar.transform.position.z > 37f);
		Assert.True(s.ai.StoredDestination == new Vector3(40, 0, 80));
		Assert.Equal(2, s.ai.currentWaypoint);

		// Facing +x with the target still along +z puts the target on the left, which gives full
		// steer of -1.
		s.aiCar.transform.eulerAngles = new Vector3(0, 90, 0);
		frames(1);
		Assert.Equal(-1f, car.steer);
	}

	[Fact]
	public void WaypointAdvancesOnlyOnNearingIt()
	{
		// No drive calls, so the car is still far from any corner and a recover update must leave
		// the index at 1.
		frames(100);
		s.ai.updateReason = AIHandler.reasonType.recover;
		frames(1);
		Assert.Equal(1, s.ai.currentWaypoint);
		Assert.True(s.ai.StoredDestination == new Vector3(40, 0, 80));
		// Two units short of (40,0,80) counts as nearing it, so the index advances.
		s.aiCar.transform.position = new Vector3(40, 0, 78);
		frames(1);
		Assert.Equal(2, s.ai.currentWaypoint);
	}

	[Fact]
	public void SimpleFollowerDrivesWithoutTheNavAgent()
	{
		// A second AI car built with the simple follower flag must leave the nav agent off and
		// still head for (40,0,40) at full throttle.
		s.buildAICar(new Vector3(40, 0, 10));
		s.ai.simpleWaypointFollower = true;
		frames(1);
		Assert.False(s.ai.NavAgent.enabled);
		Assert.True(s.ai.StoredDestination == new Vector3(40, 0, 40));
		Assert.Equal(1f, car.accel);
	}

	[Fact]
	public void ChaseTakesTheMissionWaypointWithinAFifthOfATurn()
	{
		Transform ahead = new GameObject("chase").transform;
		// Seen from (40,0,0) heading along +z, (45,0,30) is about 9.5 degrees off the heading,
		// well inside the 72 degrees of a fifth of a turn.
		ahead.position = new Vector3(45, 0, 30);
		MissionManager.currentMission = new MissionHandler { chaseMode = true, chaseWaypoints = { ahead } };
		s.ai.updateReason = AIHandler.reasonType.nearCorner;
		frames(1);
		Assert.True(s.ai.StoredDestination == ahead.position);
	}

	[Fact]
	public void ChaseTurnsDownAWaypointBehindForANearbyTrafficOne()
	{
		Transform behind = new GameObject("chase").transform;
		// Directly behind the car, 180 degrees off its heading, so the mission waypoint is turned
		// down.
		behind.position = new Vector3(40, 0, -30);
		MissionManager.currentMission = new MissionHandler { chaseMode = true, chaseWaypoints = { behind } };
		s.ai.currentWaypoint = 2;
		// Called directly so that exactly one path choice is made, with no frames run.
		s.ai.tryNewPath(AIHandler.reasonType.nearCorner);
		// Any of the four traffic corners is accepted once the mission waypoint is rejected.
		Assert.Contains(s.ai.StoredDestination, new[] { new Vector3(40, 0, 40), new Vector3(40, 0, 80), new Vector3(80, 0, 80), new Vector3(80, 0, 40) });
	}

	[Fact]
	public void OverrideTargetIsDrivenTo()
	{
		MissionTarget target = new GameObject("target").AddComponent<MissionTarget>();
		target.transform.position = new Vector3(60, 0, 60);
		s.ai.overrideTarget = target;
		s.ai.updateReason = AIHandler.reasonType.targetMoved;
		frames(1);
		Assert.True(s.ai.StoredDestination == target.transform.position);
		// From (40,0,0) facing +z, a target at (60,0,60) lies to the right, so steer must be
		// positive.
		Assert.True(car.steer > 0f);
	}

	[Fact]
	public void StalledCarReversesAndThenDrivesOn()
	{
		drive(260);
		car.body.velocity = Vector3.zero;
		// Between 70 and 75 still frames (1.4 to 1.5 s) the stop starts to count as a stall, and
		// reversing begins; full reverse throttle follows one frame later.
		frames(70);
		Assert.False(s.ai.isReversing);
		frames(5);
		Assert.True(s.ai.isReversing);
		frames(1);
		Assert.Equal(-1f, car.accel);
		// Reversing lasts through 175 driven frames and ends within 10 more, after which throttle
		// is back to 1.
		drive(175);
		Assert.True(s.ai.isReversing);
		drive(10);
		Assert.False(s.ai.isReversing);
		Assert.Equal(1f, car.accel);
	}

	[Fact]
	public void SecondStallWithinEightSecondsPutsTheCarBack()
	{
		s.aiCar.transform.position = new Vector3(40, 0, 10);
		// Held still at (40,0,10), the first stall leaves the car where it is.
		frames(205);
		Assert.True(s.aiCar.transform.position == new Vector3(40, 0, 10));
		// A second stall within the next 200 frames (4 s) moves the car to the next corner, lifted
		// one unit, and hides its model; the model shows again within 30 frames.
		frames(200);
		Assert.True(s.aiCar.transform.position == new Vector3(40, 1, 80));
		GameObject model = s.aiCar.GetComponent<CVehicle>().model;
		Assert.False(model.activeSelf);
		frames(30);
		Assert.True(model.activeSelf);
	}

	[Fact]
	public void OffTheMeshItAimsAtTheNearestMeshPoint()
	{
		// Two units above the path's start is off the mesh, and after 170 frames (3.4 s) the
		// off-mesh time has passed one second.
		s.aiCar.transform.position = new Vector3(40, 2, 0);
		frames(170);
		Assert.False(s.ai.onMesh);
		Assert.True(s.ai.offMeshTime > 1f);
		Assert.True(s.ai.vDistanceToNextPoint < 0.01f);
	}

	[Theory]
	[InlineData(-2f, 0f, 1)]
	[InlineData(2f, 0f, -1)]
	[InlineData(-2f, 8f, 1)]
	[InlineData(2f, 8f, -1)]
	[InlineData(-2f, -6f, 1)]
	[InlineData(2f, -6f, -1)]
	public void CarsInItsTriggerMakeItSteerAside(float x, float z, int side)
	{
		GameObject other = new GameObject("other");
		other.tag = "CarTriggers";
		// A trigger-tagged object two units to either side, whether level with the car, ahead or
		// behind, makes it steer 0.616 away. An object on its left (negative x) gives +0.616 and
		// one on its right gives -0.616.
		other.transform.position = s.aiCar.transform.position + new Vector3(x, 0, z);
		Collider trigger = other.AddComponent<BoxCollider>();
		s.aiCar.SendMessage("OnTriggerEnter", trigger);
		frames(1);
		Assert.Equal(side * 0.616f, car.steer, 3);
	}

	[Fact]
	public void ItsOwnBodyIsSkippedAndThePlayerAheadIsDodged()
	{
		// The AI car's own collider entering its own trigger must leave steering at zero.
		s.aiCar.SendMessage("OnTriggerEnter", s.aiCar.AddComponent<BoxCollider>());
		frames(1);
		Assert.Equal(0f, car.steer, 3);

		// The player's car four units straight ahead is dodged with +0.616 steer, even though no
		// trigger message is sent.
		s.car.transform.position = s.aiCar.transform.position + new Vector3(0, 0, 4);
		frames(1);
		Assert.Equal(0.616f, car.steer, 3);
	}

	[Fact]
	public void GpsTrailDrawsThePathAboveItsCorners()
	{
		s.ai.doDebug();
		// With debug drawing on and zoom 3, the trail holds the path's two corners raised to y 10,
		// the next corner is 40 away, and both widths are 3.
		MinimapManager.Instance.ZoomLevel = 3f;
		frames(120);
		Assert.Equal(2, s.trail.numPositions);
		Assert.True(s.trail.GetPosition(0) == new Vector3(40, 10, 0));
		Assert.True(s.trail.GetPosition(1) == new Vector3(40, 10, 40));
		Assert.Equal(40f, s.gps.DistToNextCorner, 3);
		Assert.Equal((3f, 3f), (s.trail.startWidth, s.trail.endWidth));

		// While ticking is paused, changing the zoom to 5 leaves the widths at 3.
		StateManager.shouldThingsTick = false;
		MinimapManager.Instance.ZoomLevel = 5f;
		frames(1);
		Assert.Equal(3f, s.trail.startWidth);
		StateManager.shouldThingsTick = true;
		// Once GPS is disabled, the trail is off and the agent is stopped, and the widths stay at
		// 3 even with ticking back on; turning line drawing off keeps the agent stopped.
		s.gps.DisableGPS();
		frames(1);
		Assert.False(s.trail.enabled);
		Assert.True(s.ai.NavAgent.isStopped);
		Assert.Equal(3f, s.trail.startWidth);
		s.gps.DrawLines = false;
		frames(1);
		Assert.True(s.ai.NavAgent.isStopped);
	}

	[Fact]
	public void NothingIsDrawnForAPathOffTheMesh()
	{
		MissionTarget target = new GameObject("target").AddComponent<MissionTarget>();
		// A target fifty units above the mesh gives an invalid path, and no trail points are drawn
		// for it.
		target.transform.position = new Vector3(40, 50, 40);
		s.buildAICar(new Vector3(40, 0, 0));
		s.ai.overrideTarget = target;
		s.ai.doDebug();
		frames(120);
		Assert.Equal(UnityEngine.AI.NavMeshPathStatus.PathInvalid, s.ai.StoredPath.status);
		Assert.Equal(0, s.trail.numPositions);
	}
}
