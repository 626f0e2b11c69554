/*
 * Tests three things: the pop-up menu lifecycle, the graphics check that picks a quality tier from
 * frame times, and the option buttons that set, save and reload settings. Listener records, in
 * order, the notifications a menu sends the children under it. option finds the scene option of a
 * given type that matches a predicate. assertOneCurrentPerGroup checks that exactly one option in
 * each group is shown at full alpha. Tests advance frames to run the scale tween and the graphics
 * check, which is running once the scene is built.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	class Listener : MooBase
	{
		/// <summary>
		/// Compared whole, in order, in the lifecycle test.
		/// </summary>
		public List<string> heard = new List<string>();
		public override void parentPoppingUp() { heard.Add("popping up"); }
		public override void parentPoppedUp() { heard.Add("up"); }
		public override void parentPoppingDown(bool forced) { heard.Add("popping down"); }
		public override void parentPoppedDown() { heard.Add("down"); }
	}

	public MenuTests()
	{
		build();
	}

	T option<T>(System.Predicate<T> which) where T : MooBase
	{
		// Returns the first option that is a T and passes the predicate, or null if none does.
		return (T)s.options.Find(o => o is T t && which(t));
	}

	/// <summary>Each option group shows exactly its current option.</summary>
	void assertOneCurrentPerGroup()
	{
		foreach (System.Type group in new[] { typeof(SetAccelerometer), typeof(SetDetail), typeof(SetQuality), typeof(SetSensitivity), typeof(SetShake) })
			Assert.Single(s.options.FindAll(o => o.GetType() == group && o.GetComponent<UIWidget>().alpha == 1f));
	}

	[Fact]
	public void MenuPopsUpWithItsTweenAndAdvertThenPopsDown()
	{
		Listener listener = new GameObject("listener").AddComponent<Listener>();
		// Parented under the menu so that it receives the menu's notifications.
		listener.transform.parent = s.settings.transform;
		s.settings.topBanner = false;
		// Only the bottom banner is set, so the advert shown must not be at the top.
		s.settings.bottomBanner = true;
		Moo_Settings.show();
		Assert.Equal(MooMenu.stateType.popping_up, s.settings.state);
		// Scale starts at 0, lies between 0.1 and 0.9 after three frames, and reaches 1 with the
		// state up within thirteen frames.
		Assert.Equal(0f, s.settings.transform.localScale.x);
		Assert.True(AdHandler.bannerShown && !AdHandler.bannerAtTop);
		frames(3);
		Assert.InRange(s.settings.transform.localScale.x, 0.1f, 0.9f);
		frames(10);
		Assert.Equal(MooMenu.stateType.state_up, s.settings.state);
		Assert.Equal(1f, s.settings.transform.localScale.x);
		Assert.Contains(s.settings, MooManager.self.openMenus);

		// Popping down takes 10 frames, then deactivates the menu and drops it from the open list.
		// The listener's record starts with a down before the pop-up.
		s.settings.popDown();
		frames(10);
		Assert.Equal(MooMenu.stateType.state_down, s.settings.state);
		Assert.False(s.settings.gameObject.activeSelf);
		Assert.DoesNotContain(s.settings, MooManager.self.openMenus);
		Assert.Equal(new[] { "down", "popping up", "up", "popping down", "down" }, listener.heard);
	}

	[Fact]
	public void PopUpIsIgnoredWhileUpAndAForcedPopDownClosesAtOnce()
	{
		Moo_Settings.show();
		frames(10);
		// popUp while already up changes neither state nor scale.
		s.settings.popUp();
		Assert.Equal(MooMenu.stateType.state_up, s.settings.state);
		Assert.Equal(1f, s.settings.transform.localScale.x);
		// A forced pop-down closes the menu with no frames run.
		s.settings.popDown(true);
		Assert.Equal(MooMenu.stateType.state_down, s.settings.state);
		Assert.False(s.settings.gameObject.activeSelf);
	}

	[Fact]
	public void WithoutAnimationMenusOpenAndCloseWithoutTheTween()
	{
		// The menu's own flag shows it at full scale at once; one frame brings it up and one frame
		// closes it.
		s.settings.disableAnimation = true;
		Moo_Settings.show();
		Assert.Equal(1f, s.settings.transform.localScale.x);
		frames(1);
		Assert.Equal(MooMenu.stateType.state_up, s.settings.state);
		s.settings.popDown();
		frames(1);
		Assert.False(s.settings.gameObject.activeSelf);

		s.settings.disableAnimation = false;
		// The static flag off gives the same result for any menu.
		MooMenu.doAnimation = false;
		Moo_Settings.show();
		frames(1);
		Assert.Equal(MooMenu.stateType.state_up, s.settings.state);
		s.settings.popDown();
		frames(1);
		Assert.False(s.settings.gameObject.activeSelf);
	}

	[Fact]
	public void GraphicsCheckPicksHighTierOnFastFramesAndItsButtonsLeave()
	{
		Assert.True(Moo_Loading.self.gameObject.activeSelf);
		// At 60 frames per second, 100 frames finish the check: the loading screen is destroyed
		// and tier 0 applies every high setting listed below, saved as 0.
		frames(100, 1f / 60f);
		Assert.True(Moo_Loading.self == null);
		Assert.Equal(0, Moo_Detect.qualityLevel);
		Assert.Equal((0, 0, 60, 0), (QualitySettings.GetQualityLevel(), QualitySettings.masterTextureLimit, Application.targetFrameRate, QualitySettings.vSyncCount));
		Assert.Equal(600f, s.camera.farClipPlane);
		Assert.True(s.cameraLight.enabled && s.cameraLight.shadows == LightShadows.Hard);
		Assert.True(FrameTicker.HQMode && s.decoration.activeSelf && s.detailObject.gameObject.activeSelf);
		Assert.Equal(s.goodShader, s.roadMaterial.shader);
		Assert.Equal(0, PlayerPrefs.GetInt("quality", -1));

		// Yes enters the garage, and the check screen is gone 20 frames later.
		click(s.btnYes);
		Assert.True(GameManager.playerInGarage && !GameManager.playerInGame);
		frames(20);
		Assert.False(s.detect.gameObject.activeSelf);
	}

	[Fact]
	public void GraphicsCheckNoButtonOpensTheSettings()
	{
		frames(100, 1f / 60f);
		// No opens the settings, fully up 20 frames later.
		click(s.btnNo);
		frames(20);
		Assert.False(s.detect.gameObject.activeSelf);
		Assert.Equal(MooMenu.stateType.state_up, s.settings.state);
	}

	[Theory]
	[InlineData(0.03f, 1)]
	[InlineData(0.05f, 2)]
	public void GraphicsCheckTierFollowsFrameTimes(float deltaTime, int tier)
	{
		s.detect.materialSwitches = new[] { new Moo_Detect.MattSwitch { additionalMaterials = new Material[0] }, s.detect.materialSwitches[0] };
		// The road starts on the cheap shader. Tier 1 must move it to the good shader, while tier
		// 2 leaves it cheap.
		s.roadMaterial.shader = s.cheapShader;
		// Frames of 0.03 s (about 33 fps) give tier 1 and frames of 0.05 s (20 fps) give tier 2.
		// Each tier is saved and sets far clip to 400 or 228 and the frame target to 60 or 45.
		frames(100, deltaTime);
		Assert.Equal(tier, Moo_Detect.qualityLevel);
		Assert.Equal(tier, PlayerPrefs.GetInt("quality", -1));
		Assert.Equal(tier == 1 ? 400f : 228f, s.camera.farClipPlane);
		Assert.Equal(tier == 1 ? 60 : 45, Application.targetFrameRate);
		Assert.False(s.cameraLight.enabled);
		Assert.Equal(tier == 1, s.detailObject.gameObject.activeSelf);
		Assert.Equal(tier == 1, s.decoration.activeSelf);
		Assert.Equal(tier == 1 ? s.goodShader : s.cheapShader, s.roadMaterial.shader);
	}

	[Fact]
	public void ShaderOverrides()
	{
		frames(100, 1f / 60f);
		// A true second argument forces the good shader even at tier 2, where shadows are off; a
		// true third argument selects the debug shader.
		Moo_Detect.setQuality(2, true);
		Assert.Equal(s.goodShader, s.roadMaterial.shader);
		Assert.Equal(LightShadows.None, s.cameraLight.shadows);
		Moo_Detect.setQuality(0, false, true);
		Assert.Equal(s.debugShader, s.roadMaterial.shader);
	}

	/// <summary>After the graphics check, picks these options in the settings.</summary>
	void chooseTouchLowDetailNoShake(int sensitivity)
	{
		// Runs the check at 60 fps first so its screen is gone, then opens the settings for 10
		// frames before clicking.
		frames(100, 1f / 60f);
		Moo_Settings.show();
		frames(10);
		click(option<SetAccelerometer>(o => !o.setAccelerometer));
		click(option<SetDetail>(o => o.detailLevel == 1));
		click(option<SetSensitivity>(o => o.mySensitivity == sensitivity));
		click(option<SetShake>(o => !o.setShake));
	}

	[Fact]
	public void OptionButtonsSetSaveAndApplyTheirValues()
	{
		chooseTouchLowDetailNoShake(2);
		assertOneCurrentPerGroup();
		Assert.False(CarMain.accelerometerControls);
		Assert.False(s.detailObject.gameObject.activeSelf);
		Assert.False(CamSmoothFollow.shakeEnabled);
		// Tilt 0.3 with sensitivity 2 gives a weighted x of 0.6, even with tilt controls off.
		Input.acceleration = new Vector3(0.3f, 0, 0);
		frames(1);
		Assert.Equal(0.6f, TiltQuat.self.weightedXPos, 3);

		// Picking quality 2 sets Unity's level and makes that button its group's only current one.
		click(option<SetQuality>(o => o.qualityLevel == 2));
		assertOneCurrentPerGroup();
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Equal(1f, option<SetQuality>(o => o.qualityLevel == 2).GetComponent<UIWidget>().alpha);
	}

	[Fact]
	public void SavedOptionsAreReadBackByAFreshStart()
	{
		chooseTouchLowDetailNoShake(3);

		// The base constructor doesn't run again and PlayerPrefs aren't cleared, so the statics
		// are set by hand to values opposite the saved ones. build must then read back touch,
		// detail 1, no shake and sensitivity 3.
		Engine.Restart();
		CarMain.accelerometerControls = CamSmoothFollow.shakeEnabled = true;
		Moo_Detect.detailLevel = 0;
		SetSensitivity._sensitivity = 1;
		SetSensitivity.sensDirty = true;
		build();
		Assert.False(CarMain.accelerometerControls);
		Assert.Equal(1, Moo_Detect.detailLevel);
		Assert.False(CamSmoothFollow.shakeEnabled);
		Assert.Equal(3, SetSensitivity.sensitivity);
	}
}
