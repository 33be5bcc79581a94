using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Shop manager: opens the vehicle or costume shop child for the current state.
/// </summary>
public class ShopManager : MonoBehaviour {
	public enum State { Vehicle, Costume }

	public static ShopManager instance;
	public static State state;
	public static bool returnToMain = true;
	/// <summary>
	/// Map location index the shop was opened from; -1 for none.
	/// </summary>
	public static int selectedTheme = -1;

	GameObject vehicleShop, costumeShop;

	void Awake() {
		instance = this;
		vehicleShop = transform.Find("VehicleShop").gameObject;
		costumeShop = transform.Find("CostumeShop").gameObject;
		transform.Find("Back").GetComponent<Button>().onClick.AddListener(() => {
			bool toMap = !returnToMain && GameManager.instance != null;
			int location = selectedTheme;
			CleanUp();
			if (toMap) {
				HUDManager.instance.GoToScreen(HUDManager.Screen.MainMenu);
				GameManager.instance.worldMap.OpenMap(location);
			} else if (GameManager.instance != null) {
				GameManager.instance.Restart(true);
			} else {
				SceneManager.LoadScene(2);
			}
		});
	}

	void OnEnable() {
		vehicleShop.SetActive(state == State.Vehicle);
		costumeShop.SetActive(state == State.Costume);
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	/// <summary>
	/// Clears the shop's pending selections before the scene changes.
	/// </summary>
	public void CleanUp() {
		returnToMain = true;
		selectedTheme = -1;
		VehicleShopUI.showThisVehicle = -1;
		CostumeShopUI.showThisCostume = -1;
	}
}
