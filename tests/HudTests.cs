/*
 * Checks that HUD buttons, gamepad keys and settings choices reach the player's CarMain, an added
 * BikeControl and the controller. Each press goes through the base class's press helper, which
 * sends OnPress to the button. The accelerometer preference is set to 0 before building, so the
 * left and right buttons start shown and tilt's handbrake button starts hidden.
 */
using UnityEngine;
using Xunit;
using B = mobileHUD_handler.hudButtons;

public class HudTests : GameTest
{
	CarMain car { get { return s.carMain; } }

	public HudTests()
	{
		PlayerPrefs.SetInt("usingAccelerometer", 0);
		build();
	}

	[Fact]
	public void DrivingButtonsSetAndReleaseTheKeys()
	{
		BikeControl bike = s.car.AddComponent<BikeControl>();
		// One frame runs after the bike is added and before any button is pressed.
		frames(1);
		foreach (B kind in new[] { B.forward, B.backward, B.left, B.right, B.handbrake })
			press(kind, true);
		Assert.True(car.isForwardDown && car.isBackwardDown && car.isLeftDown && car.isRightDown && car.isHandbrakedown);
		Assert.True(bike.forwardButton && bike.backwardButton && bike.leftButton && bike.rightButton && bike.handbrakeButton);
		// With every driving button held, brake reads 1.
		Assert.Equal(1f, s.controller.brake);
		foreach (B kind in new[] { B.forward, B.backward, B.left, B.right, B.handbrake })
			press(kind, false);
		Assert.False(car.isForwardDown || car.isBackwardDown || car.isLeftDown || car.isRightDown || car.isHandbrakedown);

		// Nitro sets boosting at once, with no frame run.
		press(B.nos, true);
		Assert.True(s.controller.boosting);
	}

	[Fact]
	public void HudKeysGoToThePlayersBikeAndNotAnAIBikeBuiltAfterIt()
	{
		BikeControl bike = s.car.AddComponent<BikeControl>();
		// The AI bike is added after the player's bike; a forward press must reach only the
		// player's.
		s.ai.bikeScript = s.aiCar.AddComponent<BikeControl>();
		frames(1);
		press(B.forward, true);
		Assert.True(bike.forwardButton);
		Assert.False(s.ai.bikeScript.forwardButton);
	}

	[Fact]
	public void GamepadButtonsPressBackwardAndNitro()
	{
		// Joystick 3 button 0 acts as backward and marks the last key as coming from a gamepad. It
		// stays down while held and clears on the frame after release.
		Input.SetKey("joystick 3 button 0", true);
		frames(1);
		Assert.True(car.isBackwardDown && car.lastKeyWasJoypad);
		frames(1);
		Assert.True(car.isBackwardDown);
		Input.SetKey("joystick 3 button 0", false);
		frames(1);
		Assert.False(car.isBackwardDown);

		// Joystick 1 button 2 switches on boost.
		Input.SetKey("joystick 1 button 2", true);
		frames(1);
		Assert.True(s.controller.boosting);
	}

	[Fact]
	public void SteeringButtonsFollowTheControlChoiceWhenTheSettingsClose()
	{
		GameObject left = s.hud[B.left].gameObject, tilt = s.hud[B.handbrake_tilt].gameObject;
		Assert.True(left.activeSelf && !tilt.activeSelf);
		press(B.left, true);

		press(B.changecontrols, true);
		// Fifteen frames let the settings menu finish popping up before an option is clicked.
		frames(15);
		s.options.Find(o => o.name == "tilt_True").gameObject.SendMessage("OnClick");
		// A forced close applies tilt at once: the steering buttons hide, tilt's handbrake shows,
		// and the held left key is released.
		s.settings.popDown(true);
		Assert.True(!left.activeSelf && tilt.activeSelf);
		Assert.False(car.isLeftDown);

		press(B.changecontrols, true);
		frames(15);
		s.options.Find(o => o.name == "tilt_False").gameObject.SendMessage("OnClick");
		// An unforced close needs its 15 frames before the buttons swap back.
		s.settings.popDown();
		frames(15);
		Assert.True(left.activeSelf && !tilt.activeSelf);
	}

	[Fact]
	public void RestorePutsTheCarBackWhereItIsAndClosesTheSettings()
	{
		s.car.transform.position = new Vector3(5, 0, 5);
		press(B.changecontrols, true);
		frames(15);
		// Restore from the settings puts the car back where it is, at (5.5,1.6,5.5), and closes
		// the menu at once.
		press(B.restoreCar, true);
		Assert.True(s.car.transform.position == new Vector3(5.5f, 1.6f, 5.5f));
		Assert.False(s.settings.gameObject.activeSelf);
	}

	[Fact]
	public void ReloadCancelsTheMissionThenTheRaceThenRestoresToTheStart()
	{
		press(B.changecontrols, true);
		frames(15);
		MissionManager.currentMission = new MissionHandler();
		RaceManager.currentRace = new RaceHandler();
		// Each reload press cancels one thing in turn. The first cancels the mission and preloads
		// an advert; the second cancels the race, with no restore logged and the settings still
		// open.
		press(B.reload, true);
		Assert.Null(MissionManager.currentMission);
		Assert.NotNull(RaceManager.currentRace);
		Assert.True(AdHandler.preloaded);
		press(B.reload, true);
		Assert.Null(RaceManager.currentRace);
		Assert.Empty(CrashLogger.restores);
		Assert.True(s.settings.gameObject.activeSelf);

		s.car.transform.position = new Vector3(-50, 0, 0);
		// A third press, with neither mission nor race left, restores the car from (-50,0,0) to
		// (0.5,1.6,-19.5) and closes the settings.
		press(B.reload, true);
		Assert.True(s.car.transform.position == new Vector3(0.5f, 1.6f, -19.5f));
		Assert.False(s.settings.gameObject.activeSelf);
	}

	[Fact]
	public void RestoreAndReloadDoNothingWithoutTheSettings()
	{
		// Both buttons are detached before the menu is destroyed, so they survive it, and pressing
		// them logs no restore.
		s.hud[B.restoreCar].transform.parent = null;
		s.hud[B.reload].transform.parent = null;
		Object.DestroyImmediate(s.settings.gameObject);
		press(B.restoreCar, true);
		press(B.reload, true);
		Assert.Empty(CrashLogger.restores);
	}

	[Fact]
	public void ExitChangeControlsAndCameraButtons()
	{
		press(B.changecontrols, true);
		// Change controls starts the pop-up. Once it is up, exit closes it and leaves for the
		// garage, and the camera button toggles dash view on each press.
		Assert.Equal(MooMenu.stateType.popping_up, s.settings.state);
		frames(15);
		press(B.exit, true);
		Assert.False(s.settings.gameObject.activeSelf);
		Assert.True(GameManager.playerInGarage && !GameManager.playerInGame);

		press(B.camera, true);
		Assert.True(CameraSwitch.Instance.dashView);
		press(B.camera, true);
		Assert.False(CameraSwitch.Instance.dashView);
	}

	[Fact]
	public void DisplaysShowSpeedHealthAndFigures()
	{
		// Speed 25 units/s, health 0.25, and grid 0_0 with one cell visited and one active must
		// appear on the labels and bar as asserted.
		s.controller.body.velocity = new Vector3(0, 0, 25);
		s.controller.carHealth = 0.25f;
		frames(1);
		Assert.Equal("1.8km/h", s.hud[B.speedometer].GetComponent<UILabel>().text);
		Assert.Equal(0.25f, s.hud[B.healthbar].GetComponent<UIProgressBar>().value);
		Assert.Contains("CAR0_0 / 1", s.hud[B.debugBar].GetComponent<UILabel>().text);
		Assert.Equal("grid 0_0 visited 1 active 1 movers 0", s.hud[B.debugLarge].GetComponent<UILabel>().text);

		press(B.changecontrols, true);
		frames(15);
		// Out of the game, the reload and restore buttons fade to half alpha and stop taking
		// touches.
		GameManager.playerInGame = false;
		frames(1);
		foreach (B kind in new[] { B.reload, B.restoreCar })
		{
			Assert.Equal(0.5f, s.hud[kind].GetComponent<UIWidget>().alpha);
			Assert.False(s.hud[kind].GetComponent<BoxCollider2D>().enabled);
		}
	}

	[Fact]
	public void DoubleNotifyPressesThePartnerAboveTheSpeedItNeeds()
	{
		// With backward as forward's partner, a forward press presses backward too and a release
		// clears it.
		s.hud[B.forward].double_notify = s.hud[B.backward];
		press(B.forward, true);
		Assert.True(car.isBackwardDown);
		press(B.forward, false);
		Assert.False(car.isBackwardDown);

		// Once the partner needs speed, a press at rest doesn't reach it, but at 10 units/s it
		// does.
		s.hud[B.backward].doubleNotifyRequiresSpeed = true;
		press(B.forward, true);
		Assert.False(car.isBackwardDown);
		s.controller.body.velocity = new Vector3(0, 0, 10);
		press(B.forward, true);
		Assert.True(car.isBackwardDown);

		// A camera partner toggles dash view.
		s.hud[B.forward].double_notify = s.hud[B.camera];
		press(B.forward, true);
		Assert.True(CameraSwitch.Instance.dashView);
	}
}
