using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Switches the HUD screens: child GameObjects named after the Screen values, one active at a time.
/// </summary>
public class HUDManager : MonoBehaviour {
	public enum Screen {
		MainMenu, Game, Pause, Screenshot, ReviveStart, Crashed, Present, Prize, GameOver, Results,
		Missions, Settings, Credits, MoreGames, PowerupSelectScreen, IAPShop, ShopPanel, VehicleTrial
	}

	public static HUDManager instance;

	Screen currentScreen = Screen.MainMenu;
	Screen lastScreen = Screen.MainMenu;

	/// <summary>Every screen starts hidden; Start shows MainMenu once all Awakes have run.</summary>
	void Awake() {
		instance = this;
		foreach(Screen s in Enum.GetValues(typeof(Screen)))
			SetScreenActive(s, false);
		transform.Get<Button>("Game/Pause").Set(() => GameManager.instance.Pause());
	}

	void Start() {
		SetScreenActive(currentScreen, true);
	}

	void OnEnable() {
		GameManager.onPaused += OnPaused;
		GameManager.onUnPaused += OnUnPaused;
		GameManager.onScreenShotToggled += OnScreenShotToggled;
	}

	void OnDisable() {
		GameManager.onPaused -= OnPaused;
		GameManager.onUnPaused -= OnUnPaused;
		GameManager.onScreenShotToggled -= OnScreenShotToggled;
	}

	void OnPaused() {
		GoToScreen(Screen.Pause);
	}

	void OnUnPaused() {
		GoToScreen(Screen.Game);
	}

	void OnScreenShotToggled() {
		GoToScreen(GameManager.instance.screenshotMode ? Screen.Screenshot : Screen.Game);
	}

	/// <summary>
	/// The state is updated before the target is activated, so its OnEnable sees it as current and
	/// may switch again.
	/// </summary>
	public void GoToScreen(Screen screen) {
		Transform target = transform.Find(screen.ToString());
		if(screen == currentScreen && target != null && target.gameObject.activeSelf)
			return;
		lastScreen = currentScreen;
		SetScreenActive(currentScreen, false);
		currentScreen = screen;
		SetScreenActive(screen, true);
	}

	public Screen GetCurrentScreen() {
		return currentScreen;
	}

	public Screen GetLastScreen() {
		return lastScreen;
	}

	void SetScreenActive(Screen screen, bool on) {
		Transform t = transform.Find(screen.ToString());
		if(t != null)
			t.gameObject.SetActive(on);
	}
}
