using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD parts shared by every screen: the coin count ("Coins/Text"), the run distance
/// ("Distance") and the end-screen fade ("EndScreenFade").
/// </summary>
public class CommonScreen : MonoBehaviour {
	public static CommonScreen instance;

	public Text distanceLabel;
	public GameObject endScreenfade;
	Text coinLabel;
	bool gameOverShown;

	void Awake() {
		instance = this;
		distanceLabel = transform.Get<Text>("Distance");
		endScreenfade = transform.Find("EndScreenFade").gameObject;
		coinLabel = transform.Get<Text>("Coins/Text");
		UpdateCoinDisplay();
	}

	void Update() {
		if(GameManager.gameStarted)
			distanceLabel.text = Mathf.FloorToInt(GameData.travelledDistance) + "m";
		// The game-over screen adds the run's coins, milestones and new-best bonus as it is shown.
		if(GameManager.gameOver && !gameOverShown) {
			gameOverShown = true;
			UpdateCoinDisplay();
		}
	}

	public void ToggleDistances(bool on) {
		distanceLabel.gameObject.SetActive(on);
	}

	public void UpdateCoinDisplay() {
		coinLabel.text = GameData.GetTotalCoinCount().ToString();
	}
}
