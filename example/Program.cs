/*
 * Runs a scripted play session against the scene that Scene.Build creates, with no player or
 * device input. Main clears PlayerPrefs, chooses touch steering, builds the scene into the shared
 * field s, and only then calls the helpers, all of which read s. It advances time in fixed 1/60 s
 * frames, stands in for touches by sending "OnPress" to HUD buttons and "OnClick" to menu buttons,
 * and prints state read from the game's objects after each step. Each print comes after at least
 * one frame, so the components have run before their state is read.
 */
using System;
using UnityEngine;

/// <summary>
/// Does Unity's part: builds the scene, runs frames, and stands in for the player's touches. Each
/// line it prints is read from the game's own objects.
/// </summary>
public static class Program
{
	/// <summary>
	/// Set once in Main by Scene.Build; every helper below dereferences it.
	/// </summary>
	static Scene s;

	static void frames(float seconds)
	{
		// Frame count rounds to the nearest whole frame at 60 per second: 0.1 s gives floor(6.5) =
		// 6 frames, 1.5 s gives 90, 3 s gives 180.
		for (int i = 0; i < Mathf.FloorToInt(seconds * 60f + 0.5f); i++)
		{
			// The vehicle physics isn't here: the AI car rolls ahead at its throttle.
			s.aiController.body.velocity = s.aiCar.transform.forward * 10f * s.aiController.accel;
			Engine.RunFrame(1f / 60f);
		}
	}

	static void press(mobileHUD_handler.hudButtons kind, bool down)
	{
		// The dictionary indexer throws KeyNotFoundException for a kind Scene never registered;
		// Scene registers every enum value, with restoreCar, reload and exit under the settings
		// menu.
		s.hud[kind].gameObject.SendMessage("OnPress", down);
	}

	static string inputs()
	{
		Motorcycle_Controller c = s.controller;
		return string.Format("accel {0:F2} steer {1:F2} brake {2:F2} handbrake {3:F2}", c.accel, c.steer, c.brake, c.handbrake);
	}

	static string steeringButtons()
	{
		string shown = "";
		// Builds a space-prefixed list of whichever of these four buttons are active, or an empty
		// string when none is.
		foreach (mobileHUD_handler.hudButtons kind in new[] { mobileHUD_handler.hudButtons.left, mobileHUD_handler.hudButtons.right, mobileHUD_handler.hudButtons.handbrake, mobileHUD_handler.hudButtons.handbrake_tilt })
			if (s.hud[kind].gameObject.activeSelf)
				shown += " " + kind;
		return shown;
	}

	public static void Main()
	{
		// A fresh install whose player chose touch steering on an earlier run.
		PlayerPrefs.DeleteAll();
		// Written after DeleteAll and before Scene.Build, so the setting is already stored when
		// the scene's components are created.
		PlayerPrefs.SetInt("usingAccelerometer", 0);
		s = Scene.Build();
		s.ai.doDebug();

		frames(3f);
		Console.WriteLine("graphics check: tier " + Moo_Detect.qualityLevel + ", far clip " + s.camera.farClipPlane + ", frame rate " + Application.targetFrameRate + ", shader " + s.roadMaterial.shader.name);
		s.btnYes.gameObject.SendMessage("OnClick");
		frames(0.5f);
		Console.WriteLine("btn_yes: in garage " + GameManager.playerInGarage + ", graphics check open " + s.detect.gameObject.activeSelf);

		// The garage screen isn't in this code: the player picks a level here.
		GameManager.levelWasSelected = true;
		GameManager.playerInGarage = false;
		GameManager.playerInGame = true;
		Console.WriteLine("level picked: in game " + GameManager.playerInGame);

		press(mobileHUD_handler.hudButtons.forward, true);
		frames(1f);
		Console.WriteLine("forward held: " + inputs());
		press(mobileHUD_handler.hudButtons.left, true);
		frames(0.1f);
		Console.WriteLine("left pressed: " + inputs());
		press(mobileHUD_handler.hudButtons.left, false);
		press(mobileHUD_handler.hudButtons.forward, false);

		// A fake jump: forward speed 20 while all four wheels report no contact.
		// Motorcycle_Controller.isGrounded is then false, because it ORs the four wheel flags.
		s.controller.body.velocity = new Vector3(0, 0, 20);
		foreach (WheelCollider w in s.wheels) w.isGrounded = false;
		frames(1.5f);
		// Landing restores contact and stops the car; the 0.1 s that follows gives the frames time
		// to run before banked points are read.
		foreach (WheelCollider w in s.wheels) w.isGrounded = true;
		s.controller.body.velocity = Vector3.zero;
		frames(0.1f);
		Console.WriteLine("jump: banked " + SimpleBonusHandler.Instance.bankedPoints.ToString("F1") + " points, JUMP_1 unlocked " + CheevieManager.isCheevieUnlocked(CheevieManager.CHEEVIE_TYPES.JUMP_1));

		// FenceCollider records a hit only when the collision's rigidbody is the player car's
		// body.
		s.fence.gameObject.SendMessage("OnCollisionEnter", new Collision(s.carCollider));
		frames(0.1f);
		Console.WriteLine("fence hit: vandalism running " + SimpleBonusHandler.Instance.runningStunts[6]);
		frames(1.5f);

		press(mobileHUD_handler.hudButtons.changecontrols, true);
		frames(1f);
		Console.WriteLine("change controls: settings open " + s.settings.gameObject.activeSelf + ", steering buttons" + steeringButtons());
		// The name comes from Scene's "tilt_" + true, which bool formats as "True"; if no option
		// had that name, Find would return null and this call would throw.
		s.options.Find(o => o.name == "tilt_True").gameObject.SendMessage("OnClick");
		Vector3 before = s.car.transform.position;
		press(mobileHUD_handler.hudButtons.restoreCar, true);
		frames(1f);
		Console.WriteLine("tilt chosen, restore: car " + before + " -> " + s.car.transform.position + ", repairs " + s.damage.repairCount + ", settings open " + s.settings.gameObject.activeSelf + ", steering buttons" + steeringButtons());

		press(mobileHUD_handler.hudButtons.changecontrols, true);
		frames(1f);
		press(mobileHUD_handler.hudButtons.reload, true);
		frames(0.1f);
		Console.WriteLine("reload: car at " + s.car.transform.position + " (nearest restore point), restores logged " + CrashLogger.restores.Count);

		press(mobileHUD_handler.hudButtons.camera, true);
		frames(0.1f);
		Console.WriteLine("camera switched: dash view " + CameraSwitch.Instance.dashView + ", camera at " + s.follow.transform.position);

		// GetPosition(0) is read only when the trail has at least one point; otherwise "-" is
		// printed.
		Console.WriteLine(string.Format("AI car: waypoint {0}, steer {1:F2}, speed {2:F2}, trail {3} points from {4}", s.ai.currentWaypoint, s.aiController.steer, s.aiController.accel, s.trail.numPositions, s.trail.numPositions > 0 ? s.trail.GetPosition(0).ToString() : "-"));

		policeSirens.Instance.ToggleSirens();
		frames(0.5f);
		Console.WriteLine("sirens toggled: on " + policeSirens.Instance.moop_enabled + ", audio " + s.sirens.sirenAudio.isPlaying + ", light brightness " + s.sirens.Sirens[0].brightness);

		press(mobileHUD_handler.hudButtons.changecontrols, true);
		frames(1f);
		press(mobileHUD_handler.hudButtons.exit, true);
		frames(0.1f);
		Console.WriteLine("exit: in garage " + GameManager.playerInGarage + ", " + inputs());
	}
}
