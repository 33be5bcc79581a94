// Scene 2, the gameplay and menu scene: the world markers, the game's systems and the HUD with its screens.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// Registered as scene 2 by Scenes.Register, which calls Prefabs.Register first, so every Prefabs
/// field read here is already set when Build runs.
/// </summary>
public static class GameScene
{
	/// <summary>
	/// Makes three root objects, World, Systems and HUD, plus the separate WorldMap root, and hands
	/// the GameManager the pieces it needs. Most members are found again by name, because
	/// SceneKit.Node returns an existing child when one has the same name.
	/// </summary>
	public static void Build() {
		Transform world = Node(null, "World").transform;
		Add<Light>(world, "MainLight");
		GameManager gm = Add<GameManager>(world, "GameManager");
		Node(world, "WorldRoot");
		// The path creates both CarSpawnPoint and its Ground child, and the collider sits on
		// Ground. The scale of 10 by 0.1 by 10 makes it a flat slab.
		Add<BoxCollider>(world, "CarSpawnPoint/Ground").transform.localScale = new Vector3(10f, 0.1f, 10f);
		Node(world, "StartPositionRider");
		Node(world, "CameraSpawnPositionRider").transform.localPosition = new Vector3(0f, 3f, -7f);
		// In the middle of the menu camera's portrait view: a tap at the screen's centre hits it.
		Add<BoxCollider>(world, "EasterEggTrigger").transform.localPosition = new Vector3(3f, 2f, 0f);
		// The WorldBuilder sits 10 units behind World's origin on z, and it builds from the
		// section prefab made in Prefabs.Register.
		WorldBuilder builder = Add<WorldBuilder>(world, "WorldBuilder");
		builder.transform.localPosition = new Vector3(0f, 0f, -10f);
		builder.sectionPrefab = Prefabs.sectionPrefab;
		MenuCamera(world);
		// This holds the WorldBuilder's GameObject, not the component.
		gm.worldBuilder = builder.gameObject;
		gm.armorEffectsPrefab = Prefabs.armorEffectsPrefab;
		gm.missileLauncherPrefab = Prefabs.missileLauncherPrefab;
		gm.LMGPrefab = Prefabs.LMGPrefab;
		gm.cameraManagerPrefab = Prefabs.cameraManagerPrefab;
		gm.UIVehiclePrefab = Prefabs.UIVehiclePrefab;

		Transform systems = Node(null, "Systems").transform;
		Add<AudioManager>(systems, "AudioManager");
		Add<TimeScaleController>(systems, "TimeScaleController");
		Add<BrakesReplayManager>(systems, "BrakesReplayManager");
		Add<InputManager>(systems, "InputManager");
		Add<Cutscene>(systems, "Cutscene");
		Add<EventSystem>(systems, "EventSystem");
		Effects(Add<FXManager>(systems, "FXManager"));

		// Passing true gives HUD a RectTransform, so every node made below it also gets one,
		// because Node checks whether the parent is a RectTransform.
		Transform hud = Node(null, "HUD", true).transform;
		// A null path makes Node return HUD itself, so the Canvas, CanvasGroup and HUDManager all
		// sit on the HUD root.
		gm.mainCanvas = Add<Canvas>(hud, null);
		Add<CanvasGroup>(hud, null);
		Add<HUDManager>(hud, null);
		InRunScreens(hud);
		MenuBuilder.Build(hud);
		AfterRunBuilder.Build(hud);
		Dialog(hud, "DynamicDialog", 4);
		Transform common = Add<CommonScreen>(hud, "CommonScreen").transform;
		Label(common, "Distance");
		Label(common, "Coins/Text");
		Node(common, "EndScreenFade");
		// Both calls name "Fader", so the second finds the node the first made, and the
		// CanvasGroup and the Fader share one object.
		Add<CanvasGroup>(hud, "Fader");
		Add<Fader>(hud, "Fader");
		Label(Add<CoinBlinger>(hud, "CoinBlinger").transform, "Bling/Text");
		PackBuilder.Build(hud);
		// The map is built under its own inactive root, outside HUD, and only this reference ties
		// it to the game.
		gm.worldMap = MapBuilder.Build();
	}

	/// <summary>The menu's camera; it moves to its portrait or landscape anchor.</summary>
	static void MenuCamera(Transform world) {
		// The Camera is added to the same object as the OrientationController, and the two anchors
		// are siblings under World that it moves between.
		OrientationController oc = Add<OrientationController>(world, "MenuCamera");
		oc.gameObject.tag = "MainCamera";
		Add<Camera>(oc.gameObject);
		oc.portraitFOV = 60f;
		oc.landscapeFOV = 40f;
		oc.portraitXForm = Node(world, "MenuCameraPortrait").transform;
		oc.portraitXForm.localPosition = new Vector3(3f, 2f, -6f);
		oc.landscapeXForm = Node(world, "MenuCameraLandscape").transform;
		oc.landscapeXForm.localPosition = new Vector3(4f, 2f, -5f);
	}

	/// <summary>Every effect pool holds two copies of the blank particle effect.</summary>
	static void Effects(FXManager fx) {
		// A chained assignment sets every count on the line to 2, and each line covers six pools,
		// so twelve pools in all.
		fx.numSmallDustImpact = fx.numCoinCollect = fx.numFoliage = fx.numTreeTrunk = fx.numFence = fx.numGrass = 2;
		fx.numSparks = fx.numWaterSplash = fx.numExplosion = fx.numPrizeBurst = fx.numArmorBurst = fx.numSnowballBurst = 2;
		// All twelve effect fields point at the one blank effect asset, which must already exist,
		// so Prefabs.Register must have run.
		fx.smallDustImpactEffect = fx.coinCollectEffect = fx.foliageEffect = fx.treeTrunkEffect = Prefabs.effectPrefab;
		fx.fenceEffect = fx.grassEffect = fx.sparkEffect = fx.waterSplashEffect = Prefabs.effectPrefab;
		fx.explosionEffect = fx.prizeBurstEffect = fx.armorBurstEffect = fx.snowballBurstEffect = Prefabs.effectPrefab;
	}

	/// <summary>The screens shown during a run: Game, Pause, Screenshot, ReviveStart and Crashed.</summary>
	static void InRunScreens(Transform hud) {
		Transform game = Screen(hud, HUDManager.Screen.Game);
		// With no label, the Pause button gets no Text child.
		Button(game, "Pause");
		// The Screenshot button gets a listener here in the scene. The Pause button and the pause
		// screen's buttons get none here.
		Button(game, "Screenshot", "Screenshot").onClick.AddListener(() => GameManager.instance.ScreenshotMode());
		SpeedoNeedle needle = Add<SpeedoNeedle>(game, "Speedo/Needle");
		needle.peakVelocity = 60f;
		needle.needleMin = 120f;
		needle.needleMax = -120f;

		Transform pause = Screen(hud, HUDManager.Screen.Pause);
		PauseScreen ps = Add<PauseScreen>(pause, null);
		// Each pause button's label is its own name, for example "Button_God".
		foreach (string b in new[] { "Resume", "Restart", "Camera", "Sound", "Button_Coin", "Button_Debug", "Button_God", "Button_Gifts" })
			Button(pause, b, b);
		// Node finds the Sound and Camera buttons made just above, so these Images land inside
		// those buttons.
		Add<Image>(pause, "Sound/Image");
		Add<Image>(pause, "Camera/Image");
		ps.soundOn = Art("SoundOn");
		ps.soundOff = Art("SoundOff");
		// Both arrays list the cockpit sprite first and the chase sprite second.
		ps.cameraPerspectiveBrakes = new[] { Art("CockpitView"), Art("ChaseView") };
		ps.cameraPerspectiveBikes = new[] { Art("CockpitView"), Art("ChaseView") };

		Transform shot = Screen(hud, HUDManager.Screen.Screenshot);
		Button(shot, "Back", "Back");
		// A null parent makes the screenshot camera a scene root with a plain Transform, outside
		// the HUD canvas.
		ScreenShotCameraController cam = Add<ScreenShotCameraController>(null, "ScreenShotCamera");
		// An empty array, not null, so the controller has nothing to switch off on start.
		cam.disableOnStartObjects = new GameObject[0];
		Add<Camera>(cam.transform, "Pivot/Camera");
		Add<ScreenshotScreen>(shot, null).cameraController = cam;

		Label(Add<ReviveStartScreen>(hud, "ReviveStart").transform, "Count");
		Screen(hud, HUDManager.Screen.Crashed);
	}

	/// <summary>
	/// Resources.Load returns null when no sprite exists under "UI/" plus the name.
	/// </summary>
	static Sprite Art(string name) {
		return Resources.Load<Sprite>("UI/" + name);
	}

	/// <summary>The HUD screen object named after the Screen value.</summary>
	public static Transform Screen(Transform hud, HUDManager.Screen screen) {
		// The node is named with the enum value's name, for example Screen.Game gives "Game". A
		// second call finds the same node.
		return Node(hud, screen.ToString()).transform;
	}

	/// <summary>A button wired in the scene to open a HUD screen.</summary>
	public static void GoTo(Transform parent, string path, HUDManager.Screen screen) {
		// The button's label is its path. The lambda captures the screen value, so each button
		// opens the screen it was built with.
		Button(parent, path, path).onClick.AddListener(() => HUDManager.instance.GoToScreen(screen));
	}

	/// <summary>A Back button wired in the scene to the screen shown before.</summary>
	public static void Back(Transform screen) {
		// GetLastScreen runs inside the lambda, so the target is read when the button is clicked,
		// not when the scene is built.
		Button(screen, "Back", "Back").onClick.AddListener(() => HUDManager.instance.GoToScreen(HUDManager.instance.GetLastScreen()));
	}

	/// <summary>A DynamicDialog layout (built inactive): Panel/Title, Body, Icon, Buttons/Button0.., Close.</summary>
	public static Transform Dialog(Transform parent, string name, int buttons) {
		// With buttons = 4 this makes Button0 to Button3, each with an empty Text and an Icon
		// image. Close gets no Text child because its label is null.
		Transform d = Node(parent, name).transform;
		Label(d, "Panel/Title");
		Label(d, "Panel/Body");
		Add<Image>(d, "Panel/Icon");
		for (int i = 0; i < buttons; i++)
			Add<Image>(Button(d, "Panel/Buttons/Button" + i, "").transform, "Icon");
		Button(d, "Panel/Close");
		// Deactivating the root after building the children leaves them inactive until the dialog
		// root is switched on.
		Inactive(d.gameObject);
		return d;
	}
}
