/*
 * Sets up each run scene and moves the game between scenes. Awake loads the save if it isn't
 * loaded yet, applies the theme's lighting and builds the player vehicle with its armor, launcher
 * and guns, at either the scene's spawn markers or the last respawn point. StartGameIntro builds
 * the world and then plays a cutscene or calls StartGame at once. Static flags, ad counters and
 * the prop-collision count outlive scene loads. GoToScene resets the run flags, may show an
 * interstitial and then loads the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
  /// <summary>
  /// Assigned in Awake only after the save data is loaded, so it is left unchanged on the pass that
  /// redirects to scene 0.
  /// </summary>
  public static GameManager instance;

  // Game Tracking
  private static bool gameLoaded = false;
  /// <summary>
  /// Read by Awake to pick the respawn point instead of the scene markers, and cleared in StartGame
  /// after use. While true, onGameStarted and missions are skipped and GoToScene keeps the session
  /// stats.
  /// </summary>
  public static bool reviving;
  public static bool gameOver = false;
  public static bool gameStarted = false;
  public static bool introMode = false;
  public static bool muted = false;

  // Ad Control
  private static bool delayInterstitial = false;
  private static int gamesSinceAd = 0;
  private static bool firstAd = true;
  private static bool firstTimePlayerAds = false;
  /// <summary>
  /// Counts wall time toward the next interstitial. OnApplicationPause banks elapsed time on pause
  /// and moves lastAdTime on resume, so time spent in the background is left out.
  /// </summary>
  private static System.TimeSpan timeSinceAd = System.TimeSpan.Zero;
  private static System.DateTime lastAdTime = System.DateTime.UtcNow;

  // References & Prefabs
  public static int[] popupTracker;
  public GameObject worldBuilder;
  [System.NonSerialized]
  public Transform worldRoot;
  [System.NonSerialized]
  public Vehicle playerVehicle;
  public GameObject armorEffectsPrefab;
  public GameObject missileLauncherPrefab;
  public GameObject LMGPrefab;
  public GameObject cameraManagerPrefab;
  public GameObject UIVehiclePrefab;
  private GameObject currentUICar;
  public GameObject currentUIVehicleRoot;
  private IntroController intro;

  // flags
  [System.NonSerialized]
  public bool vrMode = false;
  [System.NonSerialized]
  public bool paused = false;
  [System.NonSerialized]
  public bool screenshotMode = false;

  // Frame rate
  private static int unmutedFrameRate;

  // Starting transform
  private Vector3 cameraSpawnPos;
  private Quaternion cameraSpawnRot;
  public Vector3 spawnPos;
  public Vector3 startPos;
  public Quaternion startRot;

  // Orientation management
  private Vector2 screenResolution;
  [System.NonSerialized]
  public ScreenOrientation orientation = ScreenOrientation.AutoRotation;

  // Steering
  public float steeringSensitivity = 3f;

  // BrakesReplay
  [System.NonSerialized]
  public float bestDistanceAtStart;

  // Events
  public static event System.Action onStartCutScene;
  public static event System.Action onGameStarted;
  public static event System.Action onBeforeWorldBuilder;
  public static event System.Action onAfterWorldBuilder;

  // Collision layers
  private static int vehicleLayer;
  private static int hamsterLayer;
  private static int destructibleLayer;

  public static event System.Action onPaused;
  public static event System.Action onUnPaused;
  public static event System.Action onScreenShotToggled;
  public static event System.Action onOrientationChanged;

  public static System.Action<bool> onApplicationPause;

  private const int MAIN_SCENE = 1;
  private const int BRIDGE_SCENE = 2;
  private const int SELECTION_SCENE = 3;
  private const int SHOP_SCENE = 4;

  public Canvas mainCanvas;
  public WorldMap worldMap;

  /// <summary>
  /// Reads through playerVehicle and its driver, so it needs Awake to have spawned the vehicle
  /// first.
  /// </summary>
  public CrashEffect.Effect currentCrashEffect
  {
    get
    {
      return playerVehicle.myDriver.crashEffect;
    }
  }

  /// <summary>
  /// A one-shot block: the next GoToScene that allows ads reads this to refuse the ad and then
  /// clears it.
  /// </summary>
  public static void DelayInterstitialAd()
  {
    delayInterstitial = true;
  }

  /// <summary>
  /// The gameLoaded guard makes repeat calls do nothing. A new save switches ad limits to the
  /// first-time values until an ad is shown. Ownership fractions are sent as truncated percentages,
  /// so 0.427 becomes 42.
  /// </summary>
  public static void LoadSaveGame()
  {
    if (!gameLoaded)
    {
      GameData.Load();
      if (GameData.IsNewSaveGame())
        firstTimePlayerAds = true;

      gameLoaded = true;

      Analytics.LogStartup(
        GameData.GetCreationDate(),
        (int)GameData.GetTravelledDistanceTotal(),
        GameData.GetTotalCoinCount(),
        (int)(GameData.CostumesOwned(true) * 100f),
        (int)(GameData.VehiclesOwned(true) * 100f));
    }
  }

  void Awake()
  {
    vehicleLayer = LayerMask.NameToLayer("Vehicle");
    hamsterLayer = LayerMask.NameToLayer("HamsterBall");
    destructibleLayer = LayerMask.NameToLayer("Destructible");
    // The counter is static and outlives scene loads, so it is zeroed here and vehicle- and
    // hamster-destructible collisions are switched back on, so a disable left over from the last
    // scene can't carry into this one.
    collisionDisableCount = 0;
    Physics.IgnoreLayerCollision(vehicleLayer, destructibleLayer, false);
    Physics.IgnoreLayerCollision(hamsterLayer, destructibleLayer, false);

    // When the save isn't loaded yet, the save is loaded and scene 0 is opened, and the rest of
    // the setup is skipped for this scene.
    if (!GameData.IsLoaded())
    {
      LoadSaveGame();
      SceneManager.LoadScene(0);
      return;
    }

    gameStarted = false;
    gameOver = false;
    introMode = true;
    instance = this;

    Application.targetFrameRate = 60;

    // Shadow distance
    QualitySettings.shadowDistance = 20f;

    // Themes
    SkyboxRenderer.ApplySkybox(-1);
    ThemeInfo theme = ThemeInfo.current;
    theme.ApplyFogSettings();
    theme.ApplyAmbientLightSettings();
    if (theme.overrideLighting)
    {
      // Needs a sibling object named MainLight under this object's parent whenever the theme
      // overrides lighting.
      Transform l = transform.parent.Find("MainLight");
      l.localEulerAngles = theme.lightRotation;
      Light mainLight = l.GetComponent<Light>();
      mainLight.color = theme.lightColor;
      mainLight.intensity = theme.lightIntensity;
    }
    Shader.SetGlobalColor("globalColor", Color.white);

    // World root
    worldRoot = GameObject.Find("WorldRoot").transform;

    
    // Spawn position
    if (!reviving)
    {
      // A fresh run takes the vehicle, rider and camera poses from the scene's marker objects in
      // world space.
      spawnPos = GameObject.Find("CarSpawnPoint").transform.position;

      Transform startPosition = GameObject.Find("StartPositionRider").transform;
      Transform cameraSpawnPosition = GameObject.Find("CameraSpawnPositionRider").transform;
      startPos = startPosition.position;
      startRot = startPosition.rotation;
      cameraSpawnPos = cameraSpawnPosition.position;
      cameraSpawnRot = cameraSpawnPosition.rotation;
    }
    else // reviving
    {      
      // On a revive the run resumes at the last respawn point. The camera marker's local offset is
      // added to that position and its local rotation is combined with the respawn rotation.
      spawnPos = startPos = RespawnPoint.GetLastPosition();
      startRot = RespawnPoint.GetLastRotation();
      
      Transform cameraSpawnPosition = GameObject.Find("CameraSpawnPositionRider").transform;      
      cameraSpawnPos = startPos + cameraSpawnPosition.localPosition;
      cameraSpawnRot = startRot * cameraSpawnPosition.localRotation;
    }

    // Setup player vehicle
    int carIndex = BrakesReplayManager.bReplayNext ? BrakesReplayManager.currentReplay.vehicleID : GameData.GetVehicle();
    // A pending replay uses the vehicle recorded in the replay. Any index out of range falls back
    // to 0, so a saved index of 12 with ten entries loads vehicle 0.
    if (carIndex < 0 || carIndex >= VehicleInfoSet.instance.data.Length)
      carIndex = 0;

    GameObject carPrefab = VehicleInfoSet.instance.data[carIndex].LoadPrefab();
    // Spawned one unit ahead of the spawn point on z. StartGame later moves it to the start pose.
    GameObject vehicle = Instantiate(carPrefab, spawnPos + new Vector3(0f, 0f, 1f), Quaternion.identity);
    playerVehicle = vehicle.GetComponent<Vehicle>();
    playerVehicle.vehicleInfo = VehicleInfoSet.instance.data[carIndex];
    int driverIndex = BrakesReplayManager.bReplayNext ? BrakesReplayManager.currentReplay.driverID : GameData.GetDriver();
    if (driverIndex < 0 || driverIndex >= DriverInfoSet.instance.data.Length)
      driverIndex = 0;
    playerVehicle.SetDriverIndex(driverIndex);

    // The run vehicle is simulated by physics, unlike the kinematic showcase copy in
    // CreatUIVehicle.
    playerVehicle.rBody.isKinematic = false;

    // Setup armor

    // Create armor effects
    Transform bodyRef = playerVehicle.transform.Find("Body/Mesh/Body");
    // Placed at the body mesh but not parented to it. SetScale is given the body transform.
    GameObject armorRoot = Instantiate(armorEffectsPrefab, bodyRef.position, bodyRef.rotation);
    armorRoot.GetComponent<ArmorEffectsController>().SetScale(bodyRef);

    // Missile launcher
    Transform fireRateRef = playerVehicle.transform.Find("Body/Weapons/Launcher_Ref");
    GameObject reference = Instantiate(missileLauncherPrefab, fireRateRef.position, fireRateRef.rotation);
    reference.transform.parent = fireRateRef;

    // Light machine gun
    Transform lmgRateRef = playerVehicle.transform.Find("Body/Weapons/LMG_Ref");
    GameObject MG = Instantiate(LMGPrefab, lmgRateRef.transform.position, lmgRateRef.transform.rotation);
    // GetComponentsInChildren also returns lmgRateRef itself, so the check below skips it and
    // every other child transform gets a gun.
    Transform[] mounts = lmgRateRef.GetComponentsInChildren<Transform>();
    foreach (Transform t in mounts)
    {
      if (t != lmgRateRef)
        MG.GetComponent<LightMachineGuns>().AttachGunToMount(t);
    }
    // Parented only after all guns are attached.
    MG.transform.parent = lmgRateRef.transform;

    // Intro
    if (!reviving)
    {
      // The intro exists only on fresh runs. StartGame and GoToScene hide it when it is present.
      GameObject introPrefab = Resources.Load<GameObject>(Global.ResourceRoot + "/Intro");
      intro = Instantiate(introPrefab, spawnPos, Quaternion.identity).GetComponent<IntroController>();
      intro.transform.parent = worldRoot;
      intro.vehicle = playerVehicle;
    }

    // Setup resolution
    screenResolution = new Vector2(Screen.width, Screen.height);
    // Forced, so onOrientationChanged fires once at scene start even when the size is unchanged.
    CheckOrientation(true);

    // BrakesReplay
    bestDistanceAtStart = GameData.GetTravelledDistanceMax();

    // Particles
    CrashEffect.LoadInstances();
  }

  void OnEnable()
  {
    // Ending the cutscene is what calls StartGame on the cutscene path. Unsubscribing in OnDisable
    // keeps these static events from reaching this component after the scene unloads.
    Cutscene.onCutSceneEnded += StartGame;
    ReviveStartScreen.onCompleted += OnReviveCompleted;
  }

  void OnDisable()
  {
    Cutscene.onCutSceneEnded -= StartGame;
    ReviveStartScreen.onCompleted -= OnReviveCompleted;
  }

  // Use this for initialization
  void Start()
  {
    // Call in start because AdMob might not have been initialized
    Time.timeScale = 1f;

    // Only players who have never made a purchase get an interstitial preloaded.
    if (!GameData.HasInAppPurchasedAnything())
      InterstitialAd.LoadAd();

    // Saves only when ProcessSetsUnlocked returns true, and only once the save has been loaded.
    if (gameLoaded && GameData.ProcessSetsUnlocked())
      GameData.Save(false);
  }

  void OnApplicationQuit()
  {
    // The save is written on quit whether or not it was loaded in this session.
    InterstitialAd.CleanUp();
    if (gameLoaded)
    {
      GameData.ProcessSetsUnlocked();
    }
    GameData.Save(false);
  }

  void OnApplicationPause(bool pauseStatus)
  {
    if (pauseStatus)
    {
      var now = System.DateTime.UtcNow;
      // For example, 100 seconds of play, then an hour in the background: after resuming,
      // timeSinceAd still reads 100 seconds.
      timeSinceAd += now.Subtract(lastAdTime);
      lastAdTime = now;
    }
    else
      lastAdTime = System.DateTime.UtcNow;

    // While a replay is starting, the time accounting above has already run, but the in-game pause
    // and the listeners are skipped.
    if (ReplayManager.IsStarting()) return;

    // Pause toggles, so this only fires when the game HUD screen is showing.
    if (pauseStatus && HUDManager.instance.GetCurrentScreen() == HUDManager.Screen.Game)
      Pause();

    if (onApplicationPause != null)
      onApplicationPause(pauseStatus);
  }

  public void HideVehicle()
  {
    if (playerVehicle != null)
      playerVehicle.gameObject.SetActive(false);
  }

  public void ShowVehicle()
  {
    if (playerVehicle != null)
      playerVehicle.gameObject.SetActive(true);
  }

  /// <summary>
  /// Counts the callers that currently want prop collisions off. Awake zeroes it on each scene
  /// load.
  /// </summary>
  private static int collisionDisableCount = 0;

  public static bool GetPropCollisionsEnabled()
  {
    return collisionDisableCount == 0;
  }

  /// <summary>
  /// Physics changes only on transitions between 0 and 1. Two disables give a count of 2, and
  /// collisions come back only after both matching enables bring it to 0, so calls must be paired.
  /// </summary>
  public static void SetPropCollisionsEnabled(bool enable)
  {
    if (enable)
    {
      collisionDisableCount--;

      if (collisionDisableCount == 0)
      {
        Physics.IgnoreLayerCollision(vehicleLayer, destructibleLayer, false);
        Physics.IgnoreLayerCollision(hamsterLayer, destructibleLayer, false);
      }
    }
    else
    {
      collisionDisableCount++;

      if (collisionDisableCount == 1)
      {
        Physics.IgnoreLayerCollision(vehicleLayer, destructibleLayer, true);
        Physics.IgnoreLayerCollision(hamsterLayer, destructibleLayer, true);
      }
    }
  }

  public void CreatUIVehicle(int carIndex, bool showCrate)
  {
    // Builds a display copy of a vehicle. The caller must pass a valid carIndex, because unlike
    // Awake this method does no range check. Each call replaces the stored root reference.
    currentUIVehicleRoot = Instantiate(UIVehiclePrefab, transform.position, transform.rotation);
    Transform vehicleRoot = currentUIVehicleRoot.transform.Find("VehicleRoot");
    GameObject carPrefab = VehicleInfoSet.instance.data[carIndex].LoadPrefab();
    currentUICar = Instantiate(carPrefab, vehicleRoot.position, vehicleRoot.rotation);
    currentUICar.transform.parent = vehicleRoot;

    // Assign UI layer
    MeshRenderer[] renderers = currentUICar.GetComponentsInChildren<MeshRenderer>();
    int uiLayer = LayerMask.NameToLayer("UI");
    for (int i = 0; i < renderers.Length; i++)
      renderers[i].gameObject.layer = uiLayer;

    // Kinematic so physics doesn't move the display copy.
    currentUICar.GetComponent<Vehicle>().rBody.isKinematic = true;

    if (showCrate)
      vehicleRoot.Find("CarCrate").gameObject.SetActive(true);

    currentUICar.transform.localScale = Vector3.one * 1.25f;
  }

  public void HideUIVehicle()
  {
    if (currentUIVehicleRoot)
      currentUIVehicleRoot.SetActive(false);
  }

  public void StartGameIntro()
  {
    // Fetch main body transform
    Transform vehicleBody = playerVehicle.myDriver.mainBody.transform;

    BrakesReplayManager.instance.revived = reviving;
    BrakesReplayManager.StartRun();

    // World display
    if (onBeforeWorldBuilder != null) onBeforeWorldBuilder();
    worldBuilder.GetComponent<WorldBuilder>().StartBuild(vehicleBody);
    if (onAfterWorldBuilder != null) onAfterWorldBuilder();

    // The cutscene plays unless this is a quick restart or nothing listens. Otherwise music starts
    // at once and StartGame is called directly.
    if (!StartScreen.quickRestart && onStartCutScene != null)
      onStartCutScene();
    else
    {
      AudioManager.instance.StartMusic(0f);
      StartGame();
    }
  }

  public void StartGame()
  {
    // Fetch camera target transform
    Transform camTarget = playerVehicle.transform.Find("Body/CamTarget");
    playerVehicle.camTarget = camTarget;

    // Get cockpit camera position
    Transform cockpitRef = playerVehicle.transform.Find("Body/CockpitCameraPosition");

    // Create camera
    GameObject mainCamera = Instantiate(cameraManagerPrefab, cameraSpawnPos, cameraSpawnRot);
    CameraManager cam = mainCamera.GetComponent<CameraManager>();
    cam.myVehicle = playerVehicle;
    cam.target = camTarget;
    cam.cockpitPosition = cockpitRef;
    cam.transform.position = cameraSpawnPos;
    cam.transform.rotation = cameraSpawnRot;

    // Intro
    if (intro != null)
      intro.gameObject.SetActive(false);

    playerVehicle.GameStarted();

    // Restore position of vehicle
    playerVehicle.transform.position = spawnPos;    
    playerVehicle.MoveVehicle(startPos, startRot);
    playerVehicle.rBody.velocity = playerVehicle.rBody.transform.forward * 24f;
    playerVehicle.rBody.angularVelocity = Vector3.zero;

    introMode = false;
    gameStarted = true;

    RespawnPoint.ResetRespawn();

    // reviving is cleared below before the event check, so its value is kept here. For revives,
    // onGameStarted fires later from OnReviveCompleted.
    bool wasReviving = reviving;
    if (reviving)
      HUDManager.instance.GoToScreen(HUDManager.Screen.ReviveStart);
    reviving = false;

    // Replay recording is switched on by a non-zero RecordReplay preference.
    if (PlayerPrefs.GetInt("RecordReplay", 0) != 0)
      ReplayManager.StartRecording(false);

    if (!wasReviving && onGameStarted != null)
      onGameStarted();

    playerVehicle.abilityManager.SetupAbilities();

    // Missions start only on fresh runs that aren't replay playback and only when the mission
    // system allows it.
    if (!wasReviving && !BrakesReplayManager.PlayingReplay() && MissionsSystem.Allowed())
      MissionsSystem.StartRound();
  }

  void OnReviveCompleted()
  {
    // The deferred onGameStarted for revived runs, held back in StartGame.
    if (onGameStarted != null)
      onGameStarted();
  }

  // Check theme override
  public static int GetThemeOverrideForVehicle(int vehicleID)
  {
    // Any negative themeOverride maps to -1, so -3 returns -1.
    VehicleInfo v = VehicleInfoSet.instance.data[vehicleID];
    if (v.themeOverride >= 0)
      return v.themeOverride;

    return -1;
  }

  public static void ConfigureNextScene(bool asNewLevel)
  {
    // Seasons update before the ghost check, so they update even when a ghost theme wins.
    if (asNewLevel)
      SeasonsBase.Update();

    // A replay ghost's theme takes priority and ends the method early.
    if (BrakesReplayManager.GetThemeForGhost() >= 0) {
      ThemeInfo.SetTheme(BrakesReplayManager.GetThemeForGhost());
      return;
    }

    // Theme 0 is forced only for a new level with no saved preference, on a brand-new save that
    // this session hasn't loaded.
    if (asNewLevel && ThemeInfo.GetThemePreference() == -1 && !gameLoaded && GameData.IsNewSaveGame()) {
      ThemeInfo.SetTheme(0);
    }
  }

  // Scene transitions
  public void GoToScene(int scene, bool noAd = false, bool changeTheme = true, bool noFade = false)
  {
    // Track for stats
    if (!reviving) GameData.ResetSessionStats();
    // Run flags and time scale are reset at once, before any fade, so the fade runs at normal
    // speed.
    paused = false;
    gameStarted = false;
    Time.timeScale = 1f;

    // Replays
    BrakesReplayManager.NotifyOnGameEnd();
    ReplayManager.Discard();

    // Everything below runs after the fade-out finishes, or at once when noFade is set or there is
    // no Fader.
    System.Action goToSceneDelegate = () => {
      // Interstitial
      if (!noAd && AdConfiguration.interstitials) {
        gamesSinceAd++;
        var now = System.DateTime.UtcNow;
        timeSinceAd += now.Subtract(lastAdTime);
        lastAdTime = now;
        // First-time players use the first-time limits. Until the first ad of the session, firstAd
        // makes both limits 0, so only the minimums apply. For example, with 3 games, 50 seconds,
        // minimumGames 2 and minimumSeconds 30, the ad is ready.
        int neededAdGames = firstTimePlayerAds ? AdConfiguration.maximumGamesFirstTime : (firstAd ? 0 : AdConfiguration.maximumGames);
        int neededAdTime = firstTimePlayerAds ? AdConfiguration.maximumSecondsFirstTime : (firstAd ? 0 : AdConfiguration.maximumSeconds);
        bool readyForAd = false;
        if (!GameData.HasInAppPurchasedAnything())
          readyForAd = !delayInterstitial &&
            !reviving &&
            (gamesSinceAd >= neededAdGames || timeSinceAd.TotalSeconds >= neededAdTime) &&
            timeSinceAd.TotalSeconds > AdConfiguration.minimumSeconds &&
            gamesSinceAd > AdConfiguration.minimumGames;
        // Cleared whether or not an ad was due.
        delayInterstitial = false;
        // Counters reset only when ShowAd reports success, so a failed show keeps both counts
        // growing.
        if (readyForAd && InterstitialAd.ShowAd()) {
          gamesSinceAd = 0;
          firstAd = false;
          firstTimePlayerAds = false;
          timeSinceAd = System.TimeSpan.Zero;
        }
      }

      // The old index is read before ConfigureNextScene may change the theme. On low-memory
      // devices the previous skybox is unloaded and the current theme's section meshes are
      // dropped.
      int oldTheme = ThemeInfo.currentIndex;
      ConfigureNextScene(changeTheme);

      if (ShopManager.instance != null)
        ShopManager.instance.CleanUp();

      if (intro != null)
        intro.gameObject.SetActive(false);

      // NOTE: Tear down some things here
      WorldBuilder.instance.CleanUpScene();

      // If less on memory the 512 MB, unload heavier textures
      if (SystemInfo.systemMemorySize <= 512) {
        // Low-memory devices unload the previous skybox and the current theme's section meshes.
        // Other devices preload the current theme's skybox.
        SkyboxRenderer.Unload(oldTheme);
        WorldBuilder.ThemeTearDown();
        WorldBuilder.UnloadSectionMeshes(ThemeInfo.currentIndex);
      } else {
        SkyboxRenderer.LoadFromResources(ThemeInfo.currentIndex, true, null);
      }

      SceneManager.LoadScene(scene);
    };
    if (!noFade && Fader.instance != null)
      Fader.instance.FadeOut(0.15f, true, goToSceneDelegate);
    else
      goToSceneDelegate();
  }

  // Restart
  public void Restart(bool noAd = false, bool changeTheme = true, bool noFade = false)
  {
    // A restart goes through the bridge scene instead of reloading the main scene directly.
    GoToScene(BRIDGE_SCENE, noAd, changeTheme, noFade);
  }

  public void LoadVehicleSelectionScene(bool changeTheme = true, bool noFade = false)
  {
    CustomizationManager.openTo = CustomizationManager.State.Vehicles;
    // The selection scenes never show interstitials.
    GoToScene(SELECTION_SCENE, true, changeTheme, noFade);
  }

  public void LoadCostumeSelectionScene(bool changeTheme = true)
  {
    CustomizationManager.openTo = CustomizationManager.State.Costumes;
    GoToScene(SELECTION_SCENE, true, changeTheme, false);
  }

  public void LoadThemeSelectionScene(bool changeTheme = true)
  {
    CustomizationManager.openTo = CustomizationManager.State.Themes;
    GoToScene(SELECTION_SCENE, true, changeTheme, false);
  }

  public void LoadShop(ShopManager.State shopState)
  {
    ShopManager.state = shopState;
    // The shop never shows an ad and never changes the theme.
    GoToScene(SHOP_SCENE, true, false, false);
  }

  // Pause
  public void Pause()
  {
    // Toggles, and each call raises exactly one of the two events.
    paused = !paused;

    if (paused && onPaused != null) onPaused();
    if (!paused && onUnPaused != null) onUnPaused();
  }

  // ScreenShot Mode
  public void ScreenshotMode()
  {
    screenshotMode = !screenshotMode;
    if (onScreenShotToggled != null)
      onScreenShotToggled();
  }

  /// <summary>
  /// Remembers whether time was already paused, so unmuting won't resume a game the player paused.
  /// </summary>
  private static bool bPausedBeforeMute = false;

  // Muting
  public static void MuteGame()
  {
    // Muting twice would save the 10 fps cap as the normal rate, so the guard keeps the first
    // saved value.
    if (muted) return;
    muted = true;
    unmutedFrameRate = Application.targetFrameRate;
    bPausedBeforeMute = TimeScaleController.instance.isPaused();
    TimeScaleController.instance.Pause();
    Application.targetFrameRate = 10;
    AudioListener.volume = 0f;
  }

  public static void UnmuteGame()
  {
    if (!muted) return;
    muted = false;
    if (bPausedBeforeMute == false)
      TimeScaleController.instance.UnPause();
    Application.targetFrameRate = unmutedFrameRate;
    // Volume comes back only if sound is enabled in the settings.
    if (AudioManager.instance.IsSoundEnabled())
      AudioListener.volume = 1f;
  }

  // Orientation management
  void CheckOrientation(bool forceUpdate)
  {
    // Exits early when the size is unchanged and no update is forced.
    if (!forceUpdate && screenResolution.x == Screen.width && screenResolution.y == Screen.height)
      return;

    ScreenOrientation oldOrientation = orientation;
    Vector2 oldResolution = new Vector2(screenResolution.x, screenResolution.y);

    screenResolution = new Vector2(Screen.width, Screen.height);

    // Any size change raises the event even when the orientation stays the same, so going from
    // 1080x1920 to 1440x2560 still fires.
    if (oldResolution != screenResolution) forceUpdate = true;

    // A square screen counts as portrait.
    orientation = screenResolution.x > screenResolution.y ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;

    if (!forceUpdate && orientation == oldOrientation) return;

    if (onOrientationChanged != null) onOrientationChanged();
  }

  void Update()
  {
    // Polls the screen size every frame, since this code has no resize callback.
    CheckOrientation(false);
  }

  // Instantiate ghost based on VehicleInfo
  public GameObject CreateGhost(Object prefab)
  {
    // Uses the static instance's spawn point rather than this object's own.
    return (GameObject)Object.Instantiate(prefab, instance.spawnPos, Quaternion.identity);
  }
}
