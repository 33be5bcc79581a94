using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Garage scene manager: shows the vehicle or costume screen over the CarSelection display.
/// </summary>
public class CustomizationManager : MonoBehaviour {
	public enum State { Vehicles, Costumes, Themes }

	public static State openTo;
	public static CustomizationManager instance;
	/// <summary>
	/// True while the garage scene is being left.
	/// </summary>
	public static bool exiting;

	GameObject vehicleScreen, costumeScreen;

	void Awake() {
		instance = this;
		exiting = false;
		vehicleScreen = transform.Find("VehicleScreen").gameObject;
		costumeScreen = transform.Find("CostumeScreen").gameObject;
		transform.Find("Vehicles").GetComponent<Button>().onClick.AddListener(() => SetState(State.Vehicles));
		transform.Find("Costumes").GetComponent<Button>().onClick.AddListener(() => SetState(State.Costumes));
		transform.Find("Back").GetComponent<Button>().onClick.AddListener(() => {
			exiting = true;
			SceneManager.LoadScene(2);
		});
	}

	void Start() {
		CarSelection.instance.SetCar(GameData.GetVehicle());
		CarSelection.instance.SetFXActive(true);
		SetState(openTo);
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// Themes have no screen of their own here, so they open the vehicle screen.
	/// </summary>
	public void SetState(State state) {
		vehicleScreen.SetActive(state != State.Costumes);
		costumeScreen.SetActive(state == State.Costumes);
	}
}
