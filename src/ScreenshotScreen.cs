using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Photo mode screen: turns the orbit camera on at the player's vehicle while open; Back leaves photo mode.
/// </summary>
public class ScreenshotScreen : MonoBehaviour {
	public static ScreenshotScreen instance;
	/// <summary>
	/// True while the share UI is up; camera input is frozen then.
	/// </summary>
	public static bool shareState;

	public ScreenShotCameraController cameraController;

	void Awake() {
		instance = this;
		transform.Find("Back").GetComponent<Button>().onClick.AddListener(() => GameManager.instance.ScreenshotMode());
	}

	void OnEnable() {
		shareState = false;
		cameraController.transform.position = GameManager.instance.playerVehicle.camTarget.position;
		cameraController.gameObject.SetActive(true);
	}

	void OnDisable() {
		if (cameraController != null) {
			cameraController.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The photo preview area in screen pixels: the whole screen.
	/// </summary>
	public Rect GetPreviewRect() {
		return new Rect(0, 0, Screen.width, Screen.height);
	}

	public bool InputInsidePreviewRect(Vector2 screenPos) {
		return GetPreviewRect().Contains(screenPos);
	}
}
