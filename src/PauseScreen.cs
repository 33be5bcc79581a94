/*
 * Pause menu controller: Awake caches the button and icon references and wires the resume,
 * restart, camera and sound listeners, and Start picks the camera icon from the saved preference.
 * Each enable points gamepad navigation at Resume, refreshes the sound icon and shows a banner ad
 * to players with no in-app purchase; disable removes the banner under the same check. The Resume
 * button and the BACK or MENU gamepad buttons all call GameManager.instance.Pause.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseScreen : MonoBehaviour
{
    //Sprites
    public Sprite soundOn;
    public Sprite soundOff;
    public Sprite[] cameraPerspectiveBrakes;
    public Sprite[] cameraPerspectiveBikes;

    /// <summary>
    /// Icon pair in use: index 0 is shown for the cockpit view and index 1 for the other view.
    /// </summary>
    Sprite[] thisProjectPerspectiveIcons;

    Image soundImage;
    Image cameraImage;

	/// <summary>
	/// Filled once in Awake, so EnableInteraction only touches the buttons found at that moment.
	/// </summary>
	Button[] buttons;
	Button resumeButton;
	private void Awake()
	{
		buttons = GetComponentsInChildren<Button>();
		Transform parentTransform = transform;

		//Get images
		soundImage = parentTransform.Find ("Sound/Image").GetComponent <Image> ();
		cameraImage = parentTransform.Find ("Camera/Image").GetComponent <Image> ();

		resumeButton = parentTransform.Find("Resume").GetComponent<Button>();
		resumeButton.onClick.AddListener(Resume);

		//Get all buttons
		Button buttonRestart = parentTransform.Find ("Restart").GetComponent<Button> ();
		Button buttonCamera = parentTransform.Find ("Camera").GetComponent<Button> ();
		Button buttonSound = parentTransform.Find ("Sound").GetComponent <Button> ();

		//Assign button OnClick events
		buttonRestart.onClick.AddListener (Restart);
		buttonCamera.onClick.AddListener (ChangeCamera);
		buttonSound.onClick.AddListener (ToggleSound);

        // These four buttons are hidden on every Awake.
        parentTransform.Find("Button_Coin").gameObject.SetActive(false);
        parentTransform.Find("Button_Debug").gameObject.SetActive(false);
        parentTransform.Find("Button_God").gameObject.SetActive(false);
        parentTransform.Find("Button_Gifts").gameObject.SetActive(false);
    }

    void Start ()
    {
        thisProjectPerspectiveIcons = cameraPerspectiveBikes;
		// With no saved preference the non-cockpit icon is used; a saved value of 1 selects the
		// cockpit icon, and any other value selects the non-cockpit one.
		if (!PlayerPrefs.HasKey ("CockpitView")) {
			cameraImage.sprite = thisProjectPerspectiveIcons[1];
		} else {
			cameraImage.sprite = PlayerPrefs.GetInt ("CockpitView") == 1 ? thisProjectPerspectiveIcons[0] : thisProjectPerspectiveIcons[1];
		}
	}

	void EnableInteraction (bool enable)
	{
		foreach (Button b in buttons) {
			b.interactable = enable;
		}
	}

	private void Update()
	{
		if(Gamepad.GetButtonDown (Gamepad.Button.BACK) || 
			Gamepad.GetButtonDown (Gamepad.Button.MENU)) {
			Resume ();
		}
	}

	/// <summary>
	/// Resume game callback
	/// </summary>
	private void Resume ()
	{
		GameManager.instance.Pause ();
		AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
	}

	void OnEnable ()
    {
		Gamepad.SetFirstButtonForNavigation(resumeButton);

		//Check if pausing muted mid round or not
		if (GameManager.muted) {
			// When GameManager.muted is set as the menu opens, Resume is called straight away.
			Resume ();
		}

		// Get sound state
		soundImage.sprite = AudioManager.instance.IsSoundEnabled() ? soundOn : soundOff;
		//Check if there are IAP and show the banner if not
		if (!GameData.HasInAppPurchasedAnything())
		{
            BannerAd.ShowBanner(0, 0);
		}
    }
		
	void OnDisable()
	{
		if(!GameData.HasInAppPurchasedAnything())
		{
            BannerAd.RemoveBanner();
		}
	}

	#region buttons

	void Restart ()
	{
		// Buttons are disabled first so no further clicks land while the restart runs.
		EnableInteraction (false);
		GameManager.instance.Restart (false, true);
		AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
		// The quit event is logged only outside replay playback, and it reports whether a replay
		// is being challenged.
		if (!BrakesReplayManager.PlayingReplay ())
		Analytics.GameQuit (BrakesReplayManager.ChallengingReplay ());
	}

	void ChangeCamera ()
	{
		if (CameraManager.instance != null) {
			// The value ToggleView returns chooses the icon: true shows index 0 (cockpit), false
			// shows index 1.
			cameraImage.sprite = CameraManager.instance.ToggleView () ? thisProjectPerspectiveIcons[0] : thisProjectPerspectiveIcons[1];
		}
		AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
	}

	void ToggleSound ()
	{
		// The new state is the inverse of the current one, and the icon follows it.
		bool on = !AudioManager.instance.IsSoundEnabled();
		AudioManager.instance.EnableSound(on);
		soundImage.sprite = on ? soundOn : soundOff;
		AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);

	}

	#endregion
}
