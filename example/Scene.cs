/*
 * Builds in code a scene of plain GameObjects with components attached, and hands the references
 * back in one Scene object so that Program can drive and read them. The make helper creates each
 * object, and the button helpers also record each button in options or hud as it is built. Build
 * adds managers, menus, camera, car, HUD, AI car and fence in that order, so the three
 * settings-menu HUD buttons already exist when the HUD loop skips them. The siren and the AI car
 * stay inactive while their fields are filled and are switched on afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Builds in code the scene that Unity would load: the managers, the menus, the camera, the
/// player's car, the HUD, one AI car and a fence. Fields set here stand for the inspector's.
/// </summary>
public class Scene
{
	public GameObject managers, decoration;
	public CObject detailObject;
	public Moo_Detect detect;
	public Moo_Settings settings;
	public MooBase btnYes, btnNo;
	public Material roadMaterial;
	/// <summary>
	/// These initialisers run when the Scene object is constructed, before Build uses the shaders
	/// in buildDetect.
	/// </summary>
	public Shader goodShader = Shader.Find("Good"), cheapShader = Shader.Find("Cheap"), debugShader = Shader.Find("Debug");
	public List<MooBase> options = new List<MooBase>();
	public Camera camera;
	public Light cameraLight;
	public CamSmoothFollow follow;
	public GameObject car;
	public Motorcycle_Controller controller;
	public CarMain carMain;
	/// <summary>
	/// Index layout from buildCar: even index is the left side (x = -1), index 0 and 1 are the
	/// front (z = 1.5).
	/// </summary>
	public WheelCollider[] wheels = new WheelCollider[4];
	public BoxCollider carCollider;
	public EVP.VehicleDamage damage;
	public policeSirens sirens;
	public TruckAxle axle, beam;
	public Transform axleTarget;
	/// <summary>
	/// Filled by hudButton; a second call with the same kind would replace the earlier entry.
	/// </summary>
	public Dictionary<mobileHUD_handler.hudButtons, mobileHUD_handler> hud = new Dictionary<mobileHUD_handler.hudButtons, mobileHUD_handler>();
	public GameObject aiCar;
	public Motorcycle_Controller aiController;
	public AIHandler ai;
	public AIGPSHandler gps;
	public LineRenderer trail;
	public FenceCollider fence;

	/// <summary>
	/// The position is set after parenting and so is a world position; a null parent leaves the
	/// object at the root.
	/// </summary>
	static GameObject make(string name, Transform parent, Vector3 position = default(Vector3))
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// UIWidget is added before the button, so MooBase's setAlpha finds it through GetComponent;
	/// every button is also added to options so it can be looked up by name.
	/// </summary>
	T button<T>(string name, Transform menu) where T : MooBase, new()
	{
		GameObject go = make(name, menu);
		go.AddComponent<UIWidget>();
		T b = go.AddComponent<T>();
		options.Add(b);
		return b;
	}

	/// <summary>
	/// The GameObject takes the enum name, and hud maps the kind to its handler.
	/// </summary>
	mobileHUD_handler hudButton(mobileHUD_handler.hudButtons kind, Transform parent, bool large = false)
	{
		GameObject go = make(kind.ToString(), parent);
		go.AddComponent<UIWidget>();
		go.AddComponent<BoxCollider2D>();
		mobileHUD_handler b = go.AddComponent<mobileHUD_handler>();
		b.curButton = kind;
		b.largeButton = large;
		hud[kind] = b;
		return b;
	}

	public static Scene Build()
	{
		Scene s = new Scene();
		s.managers = make("managers", null);
		s.managers.AddComponent<GameManager>();
		s.managers.AddComponent<SimpleBonusHandler>();
		s.managers.AddComponent<MinimapManager>();
		LevelManager level = s.managers.AddComponent<LevelManager>();
		// getNearestRestorePoint compares squared distances: from (0,0,20), restore_a is 40² =
		// 1600 away and restore_b is 100² + 80² = 16400 away, so restore_a is chosen.
		level.restorePoints = new[] { make("restore_a", null, new Vector3(0, 0, -20)).transform, make("restore_b", null, new Vector3(100, 0, 100)).transform };
		s.decoration = make("decoration", null);
		// The decoration is the only object RaceSelectorManager shows or hides.
		s.managers.AddComponent<RaceSelectorManager>().dynStuff = new[] { s.decoration };
		GameObject objects = make("objects", null);
		objects.AddComponent<CObjectManager>();
		s.detailObject = make("bush", objects.transform).AddComponent<CObject>();
		// UpdateObjectQuality keeps this bush active only at detail level 0.
		s.detailObject.detailOnly = true;

		GameObject traffic = make("traffic", null);
		traffic.AddComponent<SimpleTrafficSpawner>();
		Transform route = make("route", traffic.transform).transform;
		// Four waypoints at the corners of a 40-unit square, all children of route.
		foreach (Vector3 p in new[] { new Vector3(40, 0, 40), new Vector3(40, 0, 80), new Vector3(80, 0, 80), new Vector3(80, 0, 40) })
			make("waypoint", route, p);

		// MooManager.show searches only direct children of this object by name, so every menu is
		// parented here under the name its callers use, such as "moo_loading" and "moo_settings".
		Transform menus = make("menus", null).AddComponent<MooManager>().transform;
		make("moo_loading", menus).AddComponent<Moo_Loading>();
		s.buildDetect(make("moo_detect", menus));
		s.buildSettings(make("moo_settings", menus));

		s.buildCamera();
		s.buildCar();
		GameObject hudRoot = make("hud", null);
		// restoreCar, reload and exit are skipped because buildSettings has already created them
		// under the settings menu; backward and nos are flagged as large buttons.
		foreach (mobileHUD_handler.hudButtons kind in System.Enum.GetValues(typeof(mobileHUD_handler.hudButtons)))
			if (kind != mobileHUD_handler.hudButtons.restoreCar && kind != mobileHUD_handler.hudButtons.reload && kind != mobileHUD_handler.hudButtons.exit)
				s.hudButton(kind, hudRoot.transform, kind == mobileHUD_handler.hudButtons.backward || kind == mobileHUD_handler.hudButtons.nos);
		// These lookups need the loop above to have registered the speedometer, debug and health
		// bar entries.
		s.hud[mobileHUD_handler.hudButtons.speedometer].gameObject.AddComponent<UILabel>();
		s.hud[mobileHUD_handler.hudButtons.debugBar].gameObject.AddComponent<UILabel>();
		s.hud[mobileHUD_handler.hudButtons.debugLarge].gameObject.AddComponent<UILabel>();
		s.hud[mobileHUD_handler.hudButtons.healthbar].gameObject.AddComponent<UIProgressBar>();
		s.buildAICar(new Vector3(40, 0, 0));

		GameObject fence = make("fence", null, new Vector3(0, 0, 60));
		fence.AddComponent<BoxCollider>();
		s.fence = fence.AddComponent<FenceCollider>();
		return s;
	}

	void buildDetect(GameObject go)
	{
		detect = go.AddComponent<Moo_Detect>();
		detect.mySlider = make("slider", go.transform).AddComponent<UISlider>();
		detect.detectingObject = make("detecting", go.transform);
		detect.detectedObject = make("detected", go.transform);
		detect.detectedHi = make("detected_hi", detect.detectedObject.transform);
		detect.detectedMed = make("detected_med", detect.detectedObject.transform);
		detect.detectedLow = make("detected_low", detect.detectedObject.transform);
		detect.debugShader = debugShader;
		roadMaterial = new Material(goodShader);
		// One material switch ties the road material to its good and cheap shaders.
		detect.materialSwitches = new[] { new Moo_Detect.MattSwitch { sourceMaterial = roadMaterial, additionalMaterials = new Material[0], goodShader = goodShader, shitShader = cheapShader } };
		btnYes = make("btn_yes", go.transform).AddComponent<MooBase>();
		btnNo = make("btn_no", go.transform).AddComponent<MooBase>();
	}

	void buildSettings(GameObject go)
	{
		settings = go.AddComponent<Moo_Settings>();
		// Produces "tilt_True" and "tilt_False", the names Program looks up.
		foreach (bool on in new[] { true, false })
			button<SetAccelerometer>("tilt_" + on, go.transform).setAccelerometer = on;
		// Detail levels 0 and 1, quality levels 0 to 2, and sensitivity 1 to 3.
		for (int i = 0; i < 2; i++)
			button<SetDetail>("detail_" + i, go.transform).detailLevel = i;
		for (int i = 0; i < 3; i++)
			button<SetQuality>("quality_" + i, go.transform).qualityLevel = i;
		for (int i = 1; i <= 3; i++)
			button<SetSensitivity>("sensitivity_" + i, go.transform).mySensitivity = i;
		foreach (bool on in new[] { true, false })
			button<SetShake>("shake_" + on, go.transform).setShake = on;
		// These three are parented to the settings menu, not to the HUD root.
		hudButton(mobileHUD_handler.hudButtons.restoreCar, go.transform);
		hudButton(mobileHUD_handler.hudButtons.reload, go.transform);
		hudButton(mobileHUD_handler.hudButtons.exit, go.transform);
	}

	void buildCamera()
	{
		GameObject go = make("camera", null, new Vector3(0, 5, -10));
		camera = go.AddComponent<Camera>();
		cameraLight = go.AddComponent<Light>();
		// The camera's light is the only script registered for the high quality tier.
		go.AddComponent<CamEffects>().hiQualityScripts.Add(cameraLight);
		follow = go.AddComponent<CamSmoothFollow>();
		go.AddComponent<CameraSwitch>();
	}

	void buildCar()
	{
		car = make("player_car", null);
		car.AddComponent<Rigidbody>();
		carCollider = car.AddComponent<BoxCollider>();
		for (int i = 0; i < 4; i++)
		{
			// The car sits at the origin, so these world positions are also its local offsets: a
			// track of 2 and a wheelbase of 3.
			wheels[i] = make("wheel_" + i, car.transform, new Vector3(i % 2 == 0 ? -1 : 1, 0, i < 2 ? 1.5f : -1.5f)).AddComponent<WheelCollider>();
			wheels[i].isGrounded = true;
		}
		controller = car.AddComponent<Motorcycle_Controller>();
		car.AddComponent<EVP.VehicleController>();
		damage = car.AddComponent<EVP.VehicleDamage>();
		carMain = car.AddComponent<CarMain>();
		carMain.dashTarget = make("dash", car.transform, new Vector3(0, 1.2f, 0.3f)).transform;
		carMain.followTarget = make("follow", car.transform, new Vector3(0, 3, -8)).transform;
		car.AddComponent<TiltQuat>();

		GameObject siren = make("siren", car.transform, new Vector3(0, 1.5f, 0));
		// In Unity, a component added to an inactive object does not run Awake until the object is
		// activated, so the siren's ID, audio and lights are set before its Awake runs.
		siren.SetActive(false);
		sirens = siren.AddComponent<policeSirens>();
		sirens.vehicleID = 1;
		sirens.sirenAudio = siren.AddComponent<AudioSource>();
		for (int i = 0; i < 2; i++)
			sirens.Sirens.Add(make("light_" + i, siren.transform).AddComponent<LensFlare>());
		siren.SetActive(true);

		axleTarget = make("axle_target", car.transform, new Vector3(0, 0, 3)).transform;
		axle = make("axle", car.transform).AddComponent<TruckAxle>();
		// The axle takes its position from wheel 0 and its rotation from a target 3 units ahead;
		// the beam takes only the rotation.
		axle.positionTarget = wheels[0].transform;
		axle.rotationTarget = axleTarget;
		beam = make("beam", car.transform).AddComponent<TruckAxle>();
		beam.isAxle = false;
		beam.isBeam = true;
		beam.usePositionTarget = false;
		beam.rotationTarget = axleTarget;
	}

	public void buildAICar(Vector3 position)
	{
		aiCar = make("ai_car", null, position);
		// Kept inactive for the same reason as the siren: the AI and GPS fields are linked before
		// activation starts their Awake.
		aiCar.SetActive(false);
		// The tag is set before activation.
		aiCar.tag = "AIVehicle";
		aiCar.AddComponent<Rigidbody>();
		for (int i = 0; i < 4; i++)
			make("wheel_" + i, aiCar.transform).AddComponent<WheelCollider>().isGrounded = true;
		aiController = aiCar.AddComponent<Motorcycle_Controller>();
		aiController.isAI = true;
		aiCar.AddComponent<EVP.VehicleController>();
		ai = aiCar.AddComponent<AIHandler>();
		ai.NavAgent = aiCar.AddComponent<NavMeshAgent>();
		aiCar.AddComponent<CVehicle>().model = make("model", aiCar.transform);
		GameObject gpsObject = make("gps", aiCar.transform);
		trail = gpsObject.AddComponent<LineRenderer>();
		gps = gpsObject.AddComponent<AIGPSHandler>();
		gps.NavAgent = ai.NavAgent;
		gps.SelfAI = ai;
		gps.GPSTrail = trail;
		// The links run both ways: the GPS handler holds the AI and its agent, and the AI holds
		// the GPS.
		ai.NavGPS = gps;
		aiCar.SetActive(true);
	}
}
