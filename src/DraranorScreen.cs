/*
 * Builds the studio page menu: Awake wires the back button to Settings, one button per child of
 * the scroll content to a store page, and the two social buttons. OnEnable remembers the screen
 * shown before this one, and Update sends the gamepad back or action button there instead. Each
 * store or social link logs an analytics event before opening its URL.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class DraranorScreen : MonoBehaviour {
	
	/// <summary>
	/// Screen that the gamepad back/action path returns to; it is left unchanged when entered from
	/// Credits, so it keeps the screen that was seen before Credits.
	/// </summary>
	HUDManager.Screen lastScreen;
	
	/// <summary>
	/// Store and social links for the studio page; a game's entry is named by the initials of its
	/// constant.
	/// </summary>
	const string draranorInvaders_URL     = @"https://apps.example/details?id=example.game1";
	const string cartoonSurvivor_URL    = @"https://apps.example/details?id=example.game2";
	const string failyBrakes_URL        = @"https://apps.example/details?id=example.game3";
	const string failyRider_URL         = @"https://apps.example/details?id=example.game4";
	const string failyTumbler_URL       = @"https://apps.example/details?id=example.game5";
	const string failySkater_URL        = @"https://apps.example/details?id=example.game6";
	const string twitterURL             = @"https://social.example/studio";
	const string facebookURL            = @"https://social.example/studio-page"; 
	
	Button backButton;

	void SetupButton(Transform t) {
		// The child's object name is the code OpenGamePage matches, so a child named "DI" opens
		// the first store link.
		string gameCode = t.name;

		// The "FR" child is hidden instead of getting a click listener.
		if(gameCode == "FR") {
			t.gameObject.SetActive(false);
			return;
		}

		t.GetComponentInChildren<Button>().onClick.AddListener(()=> {
			OpenGamePage(gameCode);
		});
	}
		
	void Awake()
	{
		backButton = transform.Find("Back").GetComponent<Button>();
		backButton.onClick.AddListener(()=> {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
			HUDManager.instance.GoToScreen(HUDManager.Screen.Settings);
		});

		// These children are found by path, so renaming any of them makes Awake fail with a null
		// reference.
		var buttonParent = transform.Find("Landscape/Scroll View/Viewport/Content");

		foreach(Transform t in buttonParent) {
			SetupButton(t);
		}

		var twitterButton = transform.Find("Landscape/Twitter").GetComponent<Button>();
		twitterButton.onClick.AddListener(OpenTwitter);

		var facebookButton = transform.Find("Landscape/Facebook").GetComponent<Button>();
		facebookButton.onClick.AddListener(OpenFaceBook);
	}
	
	void OnEnable()
	{						
		HUDManager.Screen screen = HUDManager.instance.GetLastScreen();
		
		if(screen != HUDManager.Screen.Credits)
		{
			lastScreen = screen;
		}
	}
	
	void Update()
	{
		if(Gamepad.GetButtonDown(Gamepad.Button.BACK) || Gamepad.GetButtonDown(Gamepad.Button.ACTION))
		{
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
			HUDManager.instance.GoToScreen(lastScreen);
		}
	}

	void OpenGamePage(string game)
	{
		string url;
		switch(game) {
		case "DI": url = draranorInvaders_URL; break;
		case "CS": url = cartoonSurvivor_URL; break;
		case "FB": url = failyBrakes_URL; break;
		case "FT": url = failyTumbler_URL; break;
		case "FS": url = failySkater_URL; break;
		// Codes without a case return before any analytics call or URL open.
		default: return;
		}
		Analytics.DraranorScreenBanner(game);
		Application.OpenURL(url);
	}
	
	void OpenTwitter()
	{
		Analytics.SocialEvent("Twitter", "Open");
		Application.OpenURL(twitterURL);
	}
	
	void OpenFaceBook()
	{
		Analytics.SocialEvent("Facebook", "Open");
		Application.OpenURL(facebookURL);
	}
}
