/*
 * Drives the player's car through keys, HUD buttons, tilt, and direct changes to its body and
 * transform, then checks the controller's outputs and the stunt, distance and achievement counters
 * those frames produce. The accelerometer preference is switched off before the scene is built, so
 * keys and HUD buttons steer unless a test turns tilt on. setWheels marks every wheel airborne or
 * grounded together. flipsAfter steps the car through a series of orientations, one frame each,
 * and returns the third running-stunt value read by the flip and roll tests.
 */
using UnityEngine;
using Xunit;

public class CarTests : GameTest
{
	Motorcycle_Controller car { get { return s.controller; } }

	public CarTests()
	{
		// Set after the base constructor's DeleteAll and before build, so the scene starts with
		// touch steering.
		PlayerPrefs.SetInt("usingAccelerometer", 0);
		build();
	}

	void setWheels(bool grounded)
	{
		foreach (WheelCollider w in s.wheels) w.isGrounded = grounded;
	}

	[Fact]
	public void DrivingInputReachesTheController()
	{
		// Half horizontal axis plus the forward button gives full throttle, half steer and no
		// brakes.
		Input.SetAxis("Horizontal", 0.5f);
		press(mobileHUD_handler.hudButtons.forward, true);
		frames(1);
		Assert.Equal((1f, 0.5f, 0f, 0f), (car.accel, car.steer, car.brake, car.handbrake));

		press(mobileHUD_handler.hudButtons.handbrake, true);
		// Jump at 1 switches on boost alongside the held handbrake.
		Input.SetAxis("Jump", 1f);
		frames(1);
		Assert.Equal(1f, car.handbrake);
		Assert.True(car.boosting);
	}

	[Fact]
	public void BrakeReversesAtLowSpeedAndBrakesWhenMoving()
	{
		// At rest the backward button reverses; once the car moves forward at 5 units/s, the same
		// button brakes instead.
		press(mobileHUD_handler.hudButtons.backward, true);
		frames(1);
		Assert.Equal((-1f, 0f), (car.accel, car.brake));

		car.body.velocity = new Vector3(0, 0, 5);
		frames(1);
		Assert.Equal((0f, 1f), (car.accel, car.brake));
	}

	[Fact]
	public void TiltOverridesKeysScaledBySensitivity()
	{
		CarMain.accelerometerControls = true;
		SetSensitivity.sensitivity = 3;
		Input.SetAxis("Horizontal", 1f);
		// With tilt on, -0.2 times sensitivity 3 gives steer -0.6, overriding the horizontal key
		// held full right.
		Input.acceleration = new Vector3(-0.2f, 0, 0);
		frames(2);
		Assert.Equal(-0.6f, car.steer, 3);
	}

	[Fact]
	public void GarageZeroesEverything()
	{
		// In the garage every input reads zero except the handbrake, which is held at 1.
		GameManager.playerInGarage = true;
		press(mobileHUD_handler.hudButtons.forward, true);
		press(mobileHUD_handler.hudButtons.left, true);
		frames(1);
		Assert.Equal((0f, 0f, 0f, 1f), (car.accel, car.steer, car.brake, car.handbrake));
	}

	[Fact]
	public void JumpIsScoredAndUnlocksItsAchievement()
	{
		// At 20 units/s and airborne for 75 frames (1.5 s) the car covers about 30 units. The
		// running jump passes 25 in mid-air, and on landing it is cleared and banked as about 30
		// points, which also adds about 30 to the distance stat.
		car.body.velocity = new Vector3(0, 0, 20);
		setWheels(false);
		frames(75);
		Assert.True(SimpleBonusHandler.Instance.runningStunts[0] > 25f);
		setWheels(true);
		frames(1);
		Assert.Equal(0f, SimpleBonusHandler.Instance.runningStunts[0]);
		Assert.InRange(SimpleBonusHandler.Instance.bankedPoints, 29f, 31f);
		Assert.True(CheevieManager.isCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.JUMP_1));
		Assert.False(CheevieManager.isCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.JUMP_2));
		Assert.InRange(CheevieManager.stat_distance, 29f, 31f);
	}

	[Fact]
	public void HopsOf15UnitsOrLessAreNotScored()
	{
		// 10 units/s for 70 frames is about 14 units, not over 15, so the landing banks nothing.
		car.body.velocity = new Vector3(0, 0, 10);
		setWheels(false);
		frames(70);
		setWheels(true);
		frames(1);
		Assert.Equal(0f, SimpleBonusHandler.Instance.bankedPoints);
	}

	[Fact]
	public void StepsOver40UnitsAreDroppedFromTheDistance()
	{
		// A 50-unit move in one frame is over 40, so none of it is counted.
		s.car.transform.position += new Vector3(50, 0, 0);
		frames(1);
		Assert.Equal(0f, CheevieManager.stat_distance);
		// This step is about 31.6 units long yet adds exactly 30, so only the horizontal part of a
		// move is measured.
		s.car.transform.position += new Vector3(0, 10, 30);
		frames(1);
		Assert.Equal(30f, CheevieManager.stat_distance, 3);
	}

	[Fact]
	public void DriftIsScoredByLengthAtItsEnd()
	{
		// Sideways at 10 units/s for 250 frames (5 s) sets drifting; stopping ends the drift and
		// banks about 50 points (10 × 5).
		car.body.velocity = new Vector3(10, 0, 0);
		frames(250);
		Assert.True(car.drifting);
		car.body.velocity = Vector3.zero;
		frames(1);
		Assert.True(CheevieManager.isCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.DRIFT_1));
		Assert.False(CheevieManager.isCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.DRIFT_2));
		Assert.InRange(SimpleBonusHandler.Instance.bankedPoints, 49f, 51f);
	}

	float flipsAfter(params Vector3[] angles)
	{
		foreach (Vector3 a in angles)
		{
			s.car.transform.eulerAngles = a;
			frames(1);
		}
		return SimpleBonusHandler.Instance.runningStunts[2];
	}

	[Fact]
	public void FlipScoresOnLeavingUpsideDownBackToLevel()
	{
		// Level, then upside down for two frames, then pitched and back to level counts one flip.
		Assert.Equal(1f, flipsAfter(new Vector3(0, 0, 0), new Vector3(0, 180, 180), new Vector3(0, 180, 180),
			new Vector3(60, 180, 180), new Vector3(60, 0, 0), new Vector3(0, 0, 0)));
	}

	[Fact]
	public void RollScoresOnlyThroughUpsideDown()
	{
		// Going from 100 to 250 degrees of roll never has a frame at upside down, so nothing is
		// counted; the same roll with a frame at 180 counts one.
		Assert.Equal(0f, flipsAfter(new Vector3(0, 0, 0), new Vector3(0, 0, 100), new Vector3(0, 0, 250)));
		Assert.Equal(1f, flipsAfter(new Vector3(0, 0, 0), new Vector3(0, 0, 180), new Vector3(0, 0, 250)));
	}

	[Fact]
	public void FenceHitsAddUpToVandalism()
	{
		for (int i = 0; i < 10; i++)
		{
			// One hit per frame, ten in all, raises the sixth-index running stunt to 10; 71 frames
			// (1.42 s) later they are banked as 10 points.
			s.fence.gameObject.SendMessage("OnCollisionEnter", new Collision(s.carCollider));
			frames(1);
		}
		Assert.Equal(10f, SimpleBonusHandler.Instance.runningStunts[6]);
		frames(71);
		Assert.Equal(10f, SimpleBonusHandler.Instance.bankedPoints);
		Assert.True(CheevieManager.isCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.VANDALISM_1));
	}

	[Fact]
	public void RestorePutsTheCarUprightLiftedAndRepaired()
	{
		s.car.transform.position = new Vector3(10, 0, 10);
		s.car.transform.eulerAngles = new Vector3(30, 90, 170);
		car.body.velocity = new Vector3(3, 3, 3);
		// With false the car is restored where it stands, offset to (10.5,1.6,10.5); only its yaw
		// of 90 is kept, velocity is zeroed, one repair is counted, and the position before the
		// restore is logged.
		car.nativeRestore(false);
		Assert.True(s.car.transform.position == new Vector3(10.5f, 1.6f, 10.5f));
		Assert.True((s.car.transform.eulerAngles - new Vector3(0, 90, 0)).magnitude < 0.01f);
		Assert.True(car.body.velocity == Vector3.zero);
		Assert.Equal(1, s.damage.repairCount);
		Assert.True(CrashLogger.restores[0].position == new Vector3(10, 0, 10));
	}

	[Fact]
	public void RestoreWaitsForItsCooldownAndGoesToTheNearestPointOrStart()
	{
		s.car.transform.position = new Vector3(90, 0, 90);
		// With true the car goes to the nearest restore point and lands at (100.5,1.6,100.5); a
		// second restore straight after is refused, so the log keeps one entry.
		car.nativeRestore(true);
		Assert.True(s.car.transform.position == new Vector3(100.5f, 1.6f, 100.5f));
		car.nativeRestore(false);
		Assert.Single(CrashLogger.restores);

		// After 160 frames (3.2 s) the cooldown is over, and with no restore points left the car
		// goes to (0.5,1.6,0.5).
		frames(160);
		LevelManager.self.restorePoints = new Transform[0];
		car.nativeRestore(true);
		Assert.True(s.car.transform.position == new Vector3(0.5f, 1.6f, 0.5f));
	}

	[Fact]
	public void CameraFollowsTheCarAndSwitchesToTheDash()
	{
		// The follow camera centres on the car, sits within 0.1 of the follow target after 100
		// frames, and the camera button snaps it to the dash target in one frame.
		Assert.Equal(s.car.transform, s.follow.centerOfMass);
		frames(100);
		Assert.True((s.follow.transform.position - s.carMain.followTarget.position).magnitude < 0.1f);

		press(mobileHUD_handler.hudButtons.camera, true);
		frames(1);
		Assert.True(s.follow.transform.position == s.carMain.dashTarget.position);
	}
}
