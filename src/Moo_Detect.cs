/*
 * Benchmarks the device when this menu opens and picks one of three quality tiers from the result.
 * One second after popUp, safeUpdate sums unscaled frame times over 38 frames, shows a high,
 * medium or low result and calls setQuality with 0, 1 or 2. The buttons then close the menu and
 * open either the settings or the garage. setQuality is static but reads the static self, which
 * popUp assigns, for its material switches. It changes quality settings, frame rate, camera clip
 * distance, quality-tier scripts, light shadows and shaders, and saves the tier in PlayerPrefs.
 */
using UnityEngine;

public class Moo_Detect : MooMenu {

	public static bool isActive = false;

	public static void show()
	{
		MooManager.show("moo_detect");
	}

	/// <summary>
	/// One shader swap. sourceMaterial and each of additionalMaterials get goodShader on tiers 0
	/// and 1 and shitShader on tier 2, with renderQ as their render queue.
	/// </summary>
	[System.Serializable]
	public class MattSwitch
	{
		public Material sourceMaterial;
		public Material[] additionalMaterials;
		public Shader goodShader;
		public Shader shitShader;
		public int renderQ = 2000;
	}
	public MattSwitch[] materialSwitches;

	public Shader debugShader;

	public UISlider mySlider;

	public GameObject detectingObject;
	public GameObject detectedObject;

	public GameObject detectedHi;
	public GameObject detectedMed;
	public GameObject detectedLow;

	public bool doneMeasure = false;
	public int framesCounted = 0;
	public float allDeltas = 0f;
	/// <summary>
	/// Last tier applied by setQuality: 0 is the highest, 2 the lowest.
	/// </summary>
	public static int qualityLevel;
	public static int detailLevel;

	/// <summary>
	/// Starts above 1 and eases toward 0.1 once measuring ends; the value drives
	/// backgroundScrollyBit's alpha.
	/// </summary>
	public float bgAlpha = 2f;
	public float bgAlphaSpeed = 0.2f;
	public UIWidget backgroundScrollyBit;
	float timeIPoppedUpAt = 0f;
	public static Moo_Detect self = null;
	public override void safeStart()
	{
	}

	public override void safeUpdate()
	{
		// Waits one second after popping up before counting, so the opening frames are not
		// measured.
		if (Time.time<timeIPoppedUpAt+1f)
		{
			return;
		}
		// The slider fills by frames out of 60. Counting stops at frame 38, so it rests near 0.63.
		float percent = framesCounted / 60f;
		
		mySlider.value = percent;
		// Skips measuring: applies tier 0 and acts as if the yes button was pressed.
		if (GameManager.rapidTesting)
		{
			setQuality(0);
			buttonPressed("btn_yes");
			doneMeasure = true;
		}
		if (!doneMeasure)
		{
			framesCounted++;
			allDeltas += Time.unscaledDeltaTime;
			if (CamEffects.currentCamera != null)
			{
				CamEffects.currentCamera.farClipPlane = 600f;
			}
			if (framesCounted < 10 && Application.platform != RuntimePlatform.WindowsEditor)
			{
			}
			// Worked totals for 38 frames: at 60 fps, allDeltas is about 0.63 s, below 1, giving
			// tier 0. At 30 fps it is about 1.27 s, giving tier 1. At 20 fps it is about 1.9 s,
			// giving tier 2.
			if (framesCounted == 38)
			{
				if (allDeltas < 1f)
				{
					if (Application.platform == RuntimePlatform.WindowsPlayer)
					{
						Debug.Log("EDITOR: SLOW FPS "+allDeltas+"|"+ (framesCounted/allDeltas));
					}
					detectedHi.SetActive (true);
					detectedMed.SetActive (false);
					detectedLow.SetActive (false);
					detectingObject.SetActive (false);
					detectedObject.SetActive (true);
					doneMeasure = true;
					setQuality(0);
				}
				else if (allDeltas < 1.5)
				{
					if (Application.platform == RuntimePlatform.WindowsPlayer)
					{
						Debug.Log("EDITOR: MED FPS "+allDeltas+"|"+ (framesCounted/allDeltas));
					}
					detectedHi.SetActive (false);
					detectedMed.SetActive (true);
					detectedLow.SetActive (false);
					detectingObject.SetActive (false);
					detectedObject.SetActive (true);
					doneMeasure = true;
					setQuality(1);
				}
				else
				{
					if (Application.platform == RuntimePlatform.WindowsPlayer)
					{
						Debug.Log("EDITOR: SLOW FPS "+allDeltas+"|"+ (framesCounted/allDeltas));
					}
					detectedHi.SetActive (false);
					detectedMed.SetActive (false);
					detectedLow.SetActive (true);
					detectingObject.SetActive (false);
					detectedObject.SetActive (true);
					doneMeasure = true;
					setQuality(2);
				}
			}
		}
		else
		{
			// Each frame closes deltaTime times bgAlphaSpeed of the gap to 0.1. At 60 fps with
			// speed 0.2, that is about 0.33% per frame, so the fade is slow.
			bgAlpha += (0.1f-bgAlpha)*Time.deltaTime*bgAlphaSpeed;
			if (backgroundScrollyBit!=null)
			{
				backgroundScrollyBit.alpha = bgAlpha;
			}
		}
	}
	
	/// <summary>
	/// Both buttons close this menu first. btn_no then opens the settings menu, and btn_yes moves
	/// to the garage.
	/// </summary>
	public override void buttonPressed(string inString)
	{
		if (inString == "btn_no")
		{
			Debug.Log("btn_no");
			popDown();
			
			Moo_Settings.show();
		}
		if (inString == "btn_yes")
		{
			Debug.Log ("btn_yes");
			popDown();

			Screen_Manager.Instance.GotoGarage();
		}
	}

	/// <summary>
	/// Any value other than 0 or 1 takes the lowest tier and saves 2. self must already be set,
	/// because every branch reads self.materialSwitches. The indices passed to
	/// QualitySettings.SetQualityLevel follow the project's quality list order.
	/// </summary>
	public static void setQuality(int inVal, bool overrideShitShader = false, bool overrideDebugShader = false)
	{

		if (Application.isPlaying && Application.platform == RuntimePlatform.WindowsEditor)
		{
			Debug.LogError("Skipping actual QSettngs 'cause we in editor");			
		}
		if (inVal == 0)
		{
			if (CamEffects.currentCamera != null)
			{
				CamEffects.currentCamera.farClipPlane = 600f;
			}
			QualitySettings.SetQualityLevel(0);
			detailLevel = 0;
			// A limit of 0 loads full-resolution textures. The other tiers use 1, which halves
			// texture resolution.
			QualitySettings.masterTextureLimit = 0;

			if (RaceSelectorManager.self != null)
			{
				RaceSelectorManager.self.showDynStuff();
			}
			FrameTicker.HQMode = true;
			Application.targetFrameRate = 60;
			QualitySettings.vSyncCount = 0;
			qualityLevel = 0;
			PlayerPrefs.SetInt("quality", 0);
			PlayerPrefs.Save();
			
			if (CamEffects.self != null)
			{
				// Tier 0 enables every tier's scripts and gives the listed lights hard shadows.
				foreach (Behaviour b in CamEffects.self.hiQualityScripts)
				{	
					b.enabled = true;
					checkAndSetShadows(b, true);
				}
				foreach (Behaviour b in CamEffects.self.medQualityScripts)
				{	
					b.enabled = true;
					checkAndSetShadows(b, true);
				}
				foreach (Behaviour b in CamEffects.self.lowQualityScripts)
				{	
					b.enabled = true;
					checkAndSetShadows(b, true);
				}
			}
			
			foreach (Moo_Detect.MattSwitch switcher in self.materialSwitches)
			{
				if (switcher.sourceMaterial !=null)
				{
					switcher.sourceMaterial.shader = switcher.goodShader;
					switcher.sourceMaterial.renderQueue = switcher.renderQ;
					foreach (Material addi in switcher.additionalMaterials)
					{
						addi.shader = switcher.goodShader;
						addi.renderQueue = switcher.renderQ;
					}
				}
			}
		}

		else if (inVal == 1)
		{

			if (CamEffects.currentCamera != null)
			{
				CamEffects.currentCamera.farClipPlane = 400f;
			}

			QualitySettings.SetQualityLevel(1);
			detailLevel = 0;
			QualitySettings.masterTextureLimit = 1;

			if (RaceSelectorManager.self!=null)
			{
				RaceSelectorManager.self.showDynStuff();
			}
			FrameTicker.HQMode = false;
			Application.targetFrameRate = 60;
			QualitySettings.vSyncCount = 0;
			qualityLevel = 1;
			PlayerPrefs.SetInt("quality", 1);
			PlayerPrefs.Save();
			
			if (CamEffects.self != null)
			{
				// Tier 1 turns off the high-tier scripts, but lights in all three lists keep hard
				// shadows, disabled or not.
				foreach (Behaviour b in CamEffects.self.hiQualityScripts)
				{	
					b.enabled = false;
					checkAndSetShadows(b, true);
				}
				foreach (Behaviour b in CamEffects.self.medQualityScripts)
				{	
					b.enabled = true;
					checkAndSetShadows(b, true);
				}
				foreach (Behaviour b in CamEffects.self.lowQualityScripts)
				{	
					b.enabled = true;
					checkAndSetShadows(b, true);
				}
			}

			foreach (Moo_Detect.MattSwitch switcher in self.materialSwitches)
			{
				if (switcher.sourceMaterial != null)
				{
				switcher.sourceMaterial.shader = switcher.goodShader;
				switcher.sourceMaterial.renderQueue = switcher.renderQ;
				foreach (Material addi in switcher.additionalMaterials)
					{
						addi.shader = switcher.goodShader;
						addi.renderQueue = switcher.renderQ;
					}
				}
			}
		}
		
		else
		{
			if (CamEffects.currentCamera != null)
			{
				CamEffects.currentCamera.farClipPlane = 228f;
			}
			detailLevel = 1;
			QualitySettings.SetQualityLevel(2);
			QualitySettings.masterTextureLimit = 1;

			if (RaceSelectorManager.self != null)
			{
				RaceSelectorManager.self.hideDynStuff();
			}

			FrameTicker.HQMode = false;

			// Outside play mode, the frame settings stay at 60 with no vsync. In play mode,
			// vSyncCount 2 waits for two vertical blanks per frame.
			if (Application.isPlaying)
			{
				Application.targetFrameRate = 45;
				QualitySettings.vSyncCount = 2;
			}
			else
			{
				Application.targetFrameRate = 60;
				QualitySettings.vSyncCount = 0;
			}
			qualityLevel = 2;
			PlayerPrefs.SetInt("quality", 2);
			PlayerPrefs.Save();
			
			if (CamEffects.self != null)
			{
				// Only low-tier scripts stay on, and every listed light loses its shadows.
				foreach (Behaviour b in CamEffects.self.hiQualityScripts)
				{	
					b.enabled = false;
					checkAndSetShadows(b, false);
				}
				foreach (Behaviour b in CamEffects.self.medQualityScripts)
				{	
					b.enabled = false;
					checkAndSetShadows(b, false);
				}
				foreach (Behaviour b in CamEffects.self.lowQualityScripts)
				{	
					b.enabled = true;
					checkAndSetShadows(b, false);
				}
			}
			
			foreach (Moo_Detect.MattSwitch switcher in self.materialSwitches)
			{
				if (switcher != null && switcher.sourceMaterial != null)
				{
					// overrideShitShader keeps the good shader on the lowest tier while the other
					// tier-2 settings still apply.
					switcher.sourceMaterial.shader = overrideShitShader ? switcher.goodShader : switcher.shitShader;
					switcher.sourceMaterial.renderQueue = switcher.renderQ;
				}
				
				foreach (Material addi in switcher.additionalMaterials)
				{
					addi.shader = overrideShitShader ? switcher.goodShader : switcher.shitShader;
					addi.renderQueue = switcher.renderQ;
				}
			}
		}
		// Runs after the tier branch, so the debug shader replaces whichever shader was just set.
		// Render queues stay as the branch left them.
		if (overrideDebugShader)
		{
			foreach (Moo_Detect.MattSwitch switcher in self.materialSwitches)
			{
				if (switcher.sourceMaterial != null)
				{
					switcher.sourceMaterial.shader = self.debugShader;
					
					foreach (Material addi in switcher.additionalMaterials)
					{
						addi.shader = self.debugShader;
					}
				}
			}
		}
		// Called last, once detailLevel, qualityLevel and the shaders hold their new values.
		CObjectManager.UpdateObjectQuality();
	}

	/// <summary>
	/// Only Light components change: true gives hard shadows, false gives none. Null and other
	/// behaviours are left alone.
	/// </summary>
	public static void checkAndSetShadows(Behaviour b, bool shadowState)
	{
		if (b != null&& b is Light)
		{
			(b as Light).shadows = shadowState ? LightShadows.Hard : LightShadows.None;
		}
	}
	
	public void destroySubs()
	{
		// Destroys child 0 childCount times. DestroyImmediate removes each child at once, so the
		// next one shifts to index 0.
		for (int i = transform.childCount-1; i>=0;i--)
		{
			UnityEngine.Object.DestroyImmediate(transform.GetChild(0).gameObject);
		}
	}

	/// <summary>
	/// Reads the accelerometer and detail preferences, resets the result display and records the
	/// open time before base.popUp. The final scale of one overrides the zero scale that base.popUp
	/// sets.
	/// </summary>
	public override void popUp()
	{
		if (PlayerPrefs.GetInt("usingAccelerometer", 1) > 0)
		{
			CarMain.accelerometerControls = true;
		}
		else
		{
			CarMain.accelerometerControls = false;
		}
		detailLevel = PlayerPrefs.GetInt("detailLevel", 0);
		self = this;
		timeIPoppedUpAt = Time.time;
		detectedHi.SetActive(false);
		detectedLow.SetActive(false);
		detectingObject.SetActive(true);
		detectedObject.SetActive(false);
		isActive = true;
		base.popUp();
		this.transform.localScale = Vector3.one;
	}

	public override void didPopUp()
	{
		isActive = true;
		// Destroys the loading screen's object once this menu is up, then unloads assets that are
		// no longer used.
		if (Moo_Loading.self != null)
		{
			UnityEngine.Object.DestroyImmediate(Moo_Loading.self.gameObject);
			Resources.UnloadUnusedAssets();
		}
		base.didPopUp();
	}

	/// <summary>
	/// Removes all children before the base shrink starts, so the menu closes with its content
	/// already gone.
	/// </summary>
	public override void popDown(bool forced = false)
	{
		isActive = false;
		destroySubs();
		base.popDown(forced);
	}

	public override void didPopDown(bool forced = false)
	{
		isActive = false;
		base.didPopDown(forced);
	}

}
