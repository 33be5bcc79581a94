/*
 * Freezes game time by setting Time.timeScale to 0, and later restores the scale it had before.
 * GameManager's pause, unpause and screenshot-mode events drive it, and it listens to them only
 * while enabled. The paused flag makes repeated Pause or UnPause calls from either event source do
 * nothing.
 */
using UnityEngine;

/// <summary>
/// Stops and resumes game time; follows the game's pause and photo mode.
/// </summary>
public class TimeScaleController : MonoBehaviour {
	public static TimeScaleController instance;

	bool paused;
	float scaleBeforePause = 1f;

	void Awake() {
		instance = this;
	}

	void OnEnable() {
		GameManager.onPaused += Pause;
		GameManager.onUnPaused += UnPause;
		GameManager.onScreenShotToggled += OnScreenShotToggled;
	}

	void OnDisable() {
		GameManager.onPaused -= Pause;
		GameManager.onUnPaused -= UnPause;
		GameManager.onScreenShotToggled -= OnScreenShotToggled;
	}

	void OnScreenShotToggled() {
		if (GameManager.instance.screenshotMode)
			Pause();
		else
			UnPause();
	}

	public bool isPaused() {
		return paused;
	}

	public void Pause() {
		if (paused)
			return;
		paused = true;
		// The scale is saved so that UnPause restores a slowed or sped-up game, e.g. 0.5 comes
		// back as 0.5 rather than 1.
		scaleBeforePause = Time.timeScale;
		Time.timeScale = 0f;
	}

	public void UnPause() {
		if (!paused)
			return;
		paused = false;
		Time.timeScale = scaleBeforePause;
	}
}
