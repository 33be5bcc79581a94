using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop page of one vehicle: its name and, while not owned, a Buy button.
/// </summary>
public class VehicleShopUI : MonoBehaviour {
	/// <summary>
	/// Vehicle index to open on; -1 opens on the equipped vehicle.
	/// </summary>
	public static int showThisVehicle = -1;

	VehicleInfo vehicle;
	Button buyBtn;

	void Awake() {
		buyBtn = transform.Find("Buy").GetComponent<Button>();
		buyBtn.onClick.AddListener(() => StoreManager.RequestProductPayment(vehicle.id));
	}

	void OnEnable() {
		vehicle = VehicleInfoSet.instance.data[showThisVehicle >= 0 ? showThisVehicle : GameData.GetVehicle()];
		transform.Find("Name").GetComponent<Text>().text = vehicle.label;
		if (CarSelection.instance != null) {
			CarSelection.instance.SetCar(vehicle.index);
		}
	}

	void Update() {
		buyBtn.gameObject.SetActive(!GameData.GetVehicleAvailable(vehicle.index));
	}
}
