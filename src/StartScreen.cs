/*
 * Drives the start menu, which moves from a splash panel to either a landing panel, for players
 * with no travelled distance, or the main panel. Awake wires every button and skips the splash
 * when an earlier visit already left it. Start fades in through Begin, possibly after waiting for
 * an interstitial ad, or leaves for vehicle selection instead. Update handles the splash tap, a
 * pack queued through the static fields, the hidden tap sequence, the Android back button and
 * deeplinks. Other screens set the static quickStart, quickRestart and pack fields before this
 * scene loads to steer what happens on arrival.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class StartScreen : MonoBehaviour
{
    /// <summary>
    /// Raised at most once per StartScreen instance, after seven quick hits on the easter egg mask;
    /// eggHatched then stops UpdateBigHeadEasterEgg from running.
    /// </summary>
    public static event System.Action onEasterEggHatched;
    /// <summary>
    /// Pack ID picked up by Update once the splash is hidden; it is opened only when
    /// bShowPackOnOpen is also set, and both are cleared on that frame either way.
    /// </summary>
    public static string showThisPackOnOpen = string.Empty;

    public static bool	quickRestart = false;
	public static bool	quickStart = false;
	public static bool  bShowPackOnOpen = false;
	/// <summary>
	/// Static, so once EnterMain clears it, later loads of this screen skip the splash from Awake.
	/// </summary>
	static bool 		showSplash 	 = true;
	/// <summary>
	/// Static, so deeplink handlers are registered once per process, not once per scene load.
	/// </summary>
	static bool         bDeeplinksRegistered;

	GameObject 		splashUI;
	GameObject 		mainUI;
	GameObject 		landingUI;
	GameObject 		logoObj;
	/// <summary>
	/// Starts true so splash taps are ignored until the fade-in from Begin ends in onFadeInOver;
	/// the start buttons set it again before fading out.
	/// </summary>
	bool 			screenTransitioning = true;

	public 	ChallengeScreen	challengeScreen;
	Canvas				canvas;
	Button 				startButton;
	Button 				settingsButton;
	Button 				compassButton;
	Button 				iapShopButton;
	Button              landingStartButton;
	Button              landingSettingsButton;
	Button              powerupButton;
	DynamicDialog		notificationPopup;
    DynamicDialog xPromotionPopup;
	[System.NonSerialized]
	public Button		xPromotionButton;
	public RectTransform	xPromoRect;
	Button              enterMainButton;

    public LayerMask easterEggMask;
    GameObject easterEggTrigger;
    /// <summary>
    /// Each hit must land within 0.25 s of the one before it, or the count restarts at one.
    /// </summary>
    const float TAP_TIME_WINDOW = 0.25f;
    const int TAP_COUNT_REQUIRED = 7;
    const float EGG_RAY_DISTANCE = 50f;
    float nextTouchTime;
    int bigHeadTapCount;
    bool eggHatched;

	float attractModeTimer;
    NotificationArea notificationArea;
    PackScreen packScreen;
    AllPacksScreen allPacksScreen;

    PowerupSelectScreen.ActivePowerupDisplay activePowerupDisplay;

    void Awake()
    {
        canvas      = GetComponentInParent<Canvas>();
        mainUI       = transform.Find("Main").gameObject;
		landingUI    = transform.Find("Landing").gameObject;
		logoObj		= mainUI.transform.Find("Logos").gameObject;
		splashUI	= transform.Find("Splash").gameObject;

        // Only the splash is visible at first; EnterMain swaps it for the main or landing panel.
        mainUI     	.SetActive(false);
		landingUI	.SetActive(false);
		splashUI	.SetActive(true);

        Transform mainTransform     = mainUI.transform;
        enterMainButton  = transform.Find("Splash/TapIcon/ControllerButton").gameObject.GetComponent< Button>();

        notificationArea = mainTransform.Find("NotificationArea").GetComponent<NotificationArea>();

		StoreManager.EnableAppReceiptRefresh();

		settingsButton   = mainTransform.Find("SettingsButton").GetComponent<Button>();
        settingsButton.onClick.AddListener (() => {
			AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select );
			HUDManager.instance.GoToScreen( HUDManager.Screen.Settings );
		});


        iapShopButton   = mainTransform.Find("IAPShopButton").GetComponent<Button>();
		// Hidden, though EnableInteraction still toggles its interactable flag.
		iapShopButton.gameObject.SetActive( false );

		landingSettingsButton =  landingUI.transform.Find("SettingsButton").GetComponent<Button>();
		landingSettingsButton.onClick.AddListener (() => {
			// Turns itself off so repeated taps cannot queue several screen changes;
			// EnableInteraction(true) turns it back on.
			landingSettingsButton.interactable = false;
			AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select );
			HUDManager.instance.GoToScreen( HUDManager.Screen.Settings );
		});

		powerupButton =  landingUI.transform.Find("PowerupButton").GetComponent<Button>();
		powerupButton.onClick.AddListener (() => {
			powerupButton.interactable = false;
			AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select );
			HUDManager.instance.GoToScreen( HUDManager.Screen.PowerupSelectScreen );
		});

		Transform autoRecord = mainTransform.Find("AutoRecordButton");
		autoRecord.gameObject.SetActive(false);

		Transform customizationTransform = mainTransform.Find("ButtonRow/Customization");
		customizationTransform.gameObject.SetActive(false);

		Transform garageButtonTransform = mainTransform.Find("ButtonRow/Garage");
		Button garageButton = mainTransform.Find("ButtonRow/Garage/Play").GetComponent<Button>();

		garageButtonTransform.gameObject.SetActive(true);
		garageButton.onClick.AddListener (() => {
			// Set before the scene change so the customization screen opens on vehicles.
			CustomizationManager.openTo = CustomizationManager.State.Vehicles;
			GameManager.instance.GoToScene( 3 );
            Analytics.StartMenuButton("Garage");
		});

        startButton = mainTransform.Find("ButtonRow/Start2/Play").GetComponent<Button>();
		Transform oldStart = mainTransform.Find("ButtonRow/Start");
		Transform newStart = mainTransform.Find("ButtonRow/Start2");
		// The old Start row is hidden and Start2, whose Play child is startButton, is shown.
		oldStart.gameObject.SetActive(false);
		newStart.gameObject.SetActive(true);

        // Hides the egg trigger and locks input before a 0.25 s fade out, then switches to the
        // game screen and starts the intro inside the fade callback.
        startButton.onClick.AddListener( () => {
            easterEggTrigger.SetActive(false);
			AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select );
            EnableInteraction(false);
			screenTransitioning = true;
			Fader.instance.FadeOut (0.25f, true, () => {
				HUDManager.instance.GoToScreen( HUDManager.Screen.Game );
				GameManager.instance.StartGameIntro();
			});
		});



		landingStartButton = landingUI.transform.Find("Play").GetComponent<Button>();
		// Same sequence as startButton, for the landing panel's Play button.
		landingStartButton.onClick.AddListener( () => {
            easterEggTrigger.SetActive(false);
			AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select );
			EnableInteraction(false);
			screenTransitioning = true;
			Fader.instance.FadeOut (0.25f, true, () => {
				HUDManager.instance.GoToScreen( HUDManager.Screen.Game );
				GameManager.instance.StartGameIntro();
			});
		});

		TimeSpan presentCooldown = GameData.TimeToNextPresent();
		Text cooldownDisplay = splashUI.transform.Find("Present/Text").GetComponent<Text>();
		// Only the Hours and Minutes components are formatted, so a 2 h 15 min wait passes 2 and
		// 15; a zero or negative wait shows the ready text.
		if(presentCooldown > TimeSpan.Zero)
			cooldownDisplay.text = Translation.Format("gameoverscreen.tillnextpresent", presentCooldown.Hours, presentCooldown.Minutes);
		else
			cooldownDisplay.text = Translation.Get("common.ready");

		// Its Show method is subscribed to DraranorMessages.showPopup in OnEnable and removed in
		// OnDisable.
		notificationPopup = new DynamicDialog(HUDManager.instance.transform.root.Find("DynamicDialog"));

		compassButton = mainTransform.Find("CompassButton").GetComponent<Button>();
		// Shown only when MissionsSystem allows missions.
		compassButton.gameObject.SetActive(MissionsSystem.Allowed());
		compassButton.onClick.AddListener( () => {
			AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_Select );
			HUDManager.instance.GoToScreen( HUDManager.Screen.Missions );
		});

		// Passing true lets GetComponentInChildren find the PackScreen even while it is inactive.
		packScreen = transform.parent.GetComponentInChildren<PackScreen>(true);
        allPacksScreen = transform.parent.Find("AllPacksScreen").GetComponent<AllPacksScreen>();

        easterEggTrigger = GameObject.Find("EasterEggTrigger");

		// Turned off in OnDisable and toggled by EnableInteraction.
		Gamepad.bListenForDraranorSecretCode = true;

        activePowerupDisplay = new PowerupSelectScreen.ActivePowerupDisplay(transform.Find("Main/ButtonRow/Start2"));

        // Both the Empty and the Add slots on the start row open the powerup selection screen.
        transform.Get<Button>("Main/ButtonRow/Start2/Empty").Set(()=> {
			HUDManager.instance.GoToScreen( HUDManager.Screen.PowerupSelectScreen );
		});
		transform.Get<Button>("Main/ButtonRow/Start2/Add").Set(()=> {
			HUDManager.instance.GoToScreen( HUDManager.Screen.PowerupSelectScreen );
		});

		// A return visit goes straight to the main or landing panel.
		if( !showSplash )
		{
			EnterMain();
		}
    }

    /// <summary>
    /// Subscriptions made here are paired with removals in OnDisable so a disabled screen gets no
    /// popups or pack requests.
    /// </summary>
    void OnEnable() {
        SetFirstButtonForNavigation();
        CommonScreen.instance.distanceLabel.text = string.Empty;
		DraranorMessages.showPopup += notificationPopup.Show;
        AllPacksScreen.handleOpenPack += GoToPack;
        activePowerupDisplay.Refresh();
        
    }

	void OnDisable() {
		Gamepad.bListenForDraranorSecretCode = false;
		DraranorMessages.showPopup -= notificationPopup.Show;
        AllPacksScreen.handleOpenPack -= GoToPack;
	}

	/// <summary>
	/// Picks the first gamepad button by which single panel is active; when none or several are
	/// active, selection is left unchanged.
	/// </summary>
	void SetFirstButtonForNavigation()
	{
		if(mainUI.activeSelf && !splashUI.activeSelf && !landingUI.activeSelf)
		{
			Gamepad.SetFirstButtonForNavigation(startButton);
		}
		else if(!mainUI.activeSelf && splashUI.activeSelf && !landingUI.activeSelf)
		{
			Gamepad.SetFirstButtonForNavigation(enterMainButton);
		}
		else if(!mainUI.activeSelf && !splashUI.activeSelf && landingUI.activeSelf)
		{
			Gamepad.SetFirstButtonForNavigation(landingStartButton);
		}
		else
		{
			// We are in packScreen.gameObject.activeSelf or popup open
			// Do Nothing
		}
	}

    /// <summary>
    /// Does nothing while the challenge screen is active. Players with no travelled distance get
    /// the landing panel, everyone else gets the main panel; the splash is hidden for good through
    /// the static flag, and the OpenMain trigger plays the intro animation.
    /// </summary>
    public void EnterMain()
    {
		if(challengeScreen.active)
		{
			return;
		}
		AudioManager.instance.PlaySoundEffect( AudioManager.SoundType.UI_WooshIn );

		if(GameData.GetTravelledDistanceTotal() > 0)
			mainUI.SetActive(true);
		else
			landingUI.SetActive(true);

		splashUI.SetActive(false);
		showSplash = false;

		Animator anim = GetComponent<Animator>();
		anim.SetTrigger("OpenMain");

		SetFirstButtonForNavigation();
    }

	/// <summary>
	/// Passed to FadeIn in Begin; clearing the flag lets the splash react to taps.
	/// </summary>
	void onFadeInOver() {
		screenTransitioning = false;
	}
	
	/// <summary>
	/// Turns all menu controls on.
	/// </summary>
	void onAnimationInOver()
	{
		EnableInteraction(true);
	}
	
	/// <summary>
	/// The notification area is toggled only when neither the splash nor the landing panel is
	/// showing; every other control is set regardless of the panel.
	/// </summary>
	void EnableInteraction( bool enable )
	{
		if( (!splashUI.gameObject.activeSelf) && (!landingUI.activeInHierarchy) )
			notificationArea.EnableInteraction(enable);
		settingsButton.interactable = enable;
		startButton.interactable = enable;
		compassButton.interactable = enable;
		iapShopButton.interactable = enable;
        PlayGamesWidget.EnableInteraction(enable);
		Gamepad.bListenForDraranorSecretCode = enable;
		landingSettingsButton.interactable = enable;
		powerupButton.interactable = enable;
	}

	/// <summary>
	/// quickStart wins over quickRestart, and each flag is cleared once used so the next visit
	/// behaves normally. The fade-in runs in every case, which also clears screenTransitioning.
	/// </summary>
	void Begin() {
		if(quickStart)
		{
			HUDManager.instance.GoToScreen( HUDManager.Screen.Game );
			GameManager.instance.StartGameIntro();
			easterEggTrigger.SetActive(false);
			quickStart = false;
		}
		else if(quickRestart)
		{
			HUDManager.instance.GoToScreen( HUDManager.Screen.Game );
			GameManager.instance.StartGameIntro();
			easterEggTrigger.SetActive(false);
			quickRestart = false;
		}

		Fader.instance.FadeIn(0.15f, true, onFadeInOver);
	}

	/// <summary>
	/// The screen starts fully black, and Begin's fade-in reveals it. When the trial is complete
	/// and no replay is queued, the game loads vehicle selection instead; an open interstitial ad
	/// delays Begin until the ad closes.
	/// </summary>
	void Start()
    {
		Fader.instance.SetFadeLevel(1f);

		if( GameData.IsTrialComplete() && !BrakesReplayManager.bReplayNext )
		{
			GameManager.instance.LoadVehicleSelectionScene(false, true);
            
        }
        else if (!InterstitialAd.IsClosed())
        {
            StartCoroutine(MuteUntilAdClosed());
        }
        else
        {
            Begin();
        }

		// Frees assets no longer referenced and forces a collection while the screen is still
		// black.
		Resources.UnloadUnusedAssets();
		System.GC.Collect ();
	}

    /// <summary>
    /// Checks the ad only after at least one frame has passed, and restores sound before Begin
    /// runs.
    /// </summary>
    IEnumerator MuteUntilAdClosed()
    {
        GameManager.MuteGame();

        do
        {
            yield return null;

        } while (!InterstitialAd.IsClosed());
        
        GameManager.UnmuteGame();
        Begin();
    }

    /// <summary>
    /// A tap is a touch that ended or a mouse press, raycast up to 50 units against easterEggMask.
    /// nextTouchTime starts at zero, so the first hit resets the count and then makes it 1; hits at
    /// 0.0, 0.2 and 0.4 s keep counting, while a gap of 0.3 s starts over at 1.
    /// </summary>
    void UpdateBigHeadEasterEgg()
    {
        Vector3 screenPos = Vector3.zero;
        bool bValidTap = false;
        if(Input.touchCount > 0)
        {
            if(Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                screenPos = Input.GetTouch(0).position;
                bValidTap = true;
            }
        }

        if(Input.GetMouseButtonDown(0))
        {
            screenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
            bValidTap = true;
        }

        if(bValidTap && Physics.Raycast( Camera.main.ScreenPointToRay(screenPos), EGG_RAY_DISTANCE, easterEggMask ))
        {
            if(Time.unscaledTime > nextTouchTime)
            {
                bigHeadTapCount = 0;
            }
            bigHeadTapCount++;
            nextTouchTime = Time.unscaledTime + TAP_TIME_WINDOW;
        }

        // Once seven hits are reached, eggHatched stops Update from calling this method again, so
        // the event fires only once.
        if(bigHeadTapCount >= TAP_COUNT_REQUIRED)
        {
            eggHatched = true;

            if(onEasterEggHatched != null)
            {
                onEasterEggHatched();
            }
        }
    }

	void Update() {
        if(!eggHatched)
        {
            UpdateBigHeadEasterEgg();
        }

		// While the splash shows, any mouse press outside a transition enters the main menu.
		if( splashUI.activeSelf ) {
			if( Input.GetMouseButtonDown( 0 ) && !screenTransitioning ) {
				Vector2 mousePos = Input.mousePosition;
				mousePos.y = Screen.height - mousePos.y;

				EnterMain();
			}
		} else {
			// A queued pack is consumed only after the splash has gone.
			if(!string.IsNullOrEmpty( showThisPackOnOpen ))
			{
				if( bShowPackOnOpen )
					GoToPack( showThisPackOnOpen );
				showThisPackOnOpen = string.Empty;
			}
			bShowPackOnOpen = false;
			// The logos come back once the notification area has nothing to show.
			if( !logoObj.activeSelf && notificationArea.empty)
				logoObj.SetActive( true );
		}
		// With the menu interactive and no popup, pack screen or world map open, back sends an
		// Android HOME intent, which puts the app in the background instead of closing it.
		if(  Gamepad.GetButtonDown( Gamepad.Button.BACK ) && startButton.IsInteractable() ) {
			if(PopupDialog.anInstanceIsActive || notificationPopup.active || packScreen.gameObject.activeInHierarchy || WorldMap.open)
				return;
			using(var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				
				using(var intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.MAIN"))
				{
					intent.Call<AndroidJavaObject>("addCategory", "android.intent.category.HOME");
					currentActivity.Call("startActivity", intent);
				}
			}

		}

        // Registration happens once; pending deeplinks are dispatched every frame after it.
        RegisterDeeplinkHandlers();
        DeepLinks.DoDeepPendingDeeplinks();
	}
	
	void RegisterDeeplinkHandlers() {
        if (!bDeeplinksRegistered) {
            // The protocol is set before the screens register their handlers.
            DeepLinks.deeplinkProtocol = "failyrider";

            //Costumes
            CostumeScreen.RegisterDeeplinkHandlers();

            //Vehicles
            VehicleScreen.RegisterDeeplinkHandlers();

            //Facebook
            Facebook.RegisterDeeplinkHandlers();

            //Challenges
            ChallengeScreen.RegisterDeeplinkHandlers();

            //set flag
            bDeeplinksRegistered = true;
        }
    }

    /// <summary>
    /// Shared by the AllPacksScreen.handleOpenPack event and the queued-pack path in Update.
    /// </summary>
    void GoToPack(string packID)
    {
        allPacksScreen.GoToPack(packID);
    }
}
