using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh on the scene the example builds: the engine restarted,
/// PlayerPrefs cleared and the game's statics as a new run leaves them.
/// </summary>
public abstract class GameTest
{
	protected Scene s;

	protected GameTest()
	{
		Engine.Restart();
		PlayerPrefs.DeleteAll();
		GameManager.levelWasSelected = GameManager.playerInGarage = GameManager.playerInGame = GameManager.rapidTesting = false;
		CarMain.accelerometerControls = true;
		MooMenu.doAnimation = true;
		MissionManager.currentMission = null;
		RaceManager.currentRace = null;
		CheevieManager.stat_distance = 0f;
		FenceCollider.pendingHit = false;
		mobileHUD_handler.pendingRestore = false;
		CrashLogger.restores.Clear();
		CObjectManager.gridTimes.Clear();
		SetSensitivity.sensDirty = true;
		StateManager.shouldThingsTick = true;
		Moo_Detect.detailLevel = Moo_Detect.qualityLevel = 0;
		AdHandler.bannerShown = AdHandler.preloaded = false;
	}

	/// <summary>The scene, with the player in a level unless inGarage.</summary>
	protected void build(bool inGame = true)
	{
		s = Scene.Build();
		GameManager.levelWasSelected = GameManager.playerInGame = inGame;
		frames(1);
	}

	/// <summary>Frames of one physics step each.</summary>
	protected static void frames(int count, float deltaTime = 0.02f)
	{
		for (int i = 0; i < count; i++)
			Engine.RunFrame(deltaTime);
	}

	protected void press(mobileHUD_handler.hudButtons kind, bool down)
	{
		s.hud[kind].gameObject.SendMessage("OnPress", down);
	}

	protected static void click(Component button)
	{
		button.gameObject.SendMessage("OnClick");
	}
}
