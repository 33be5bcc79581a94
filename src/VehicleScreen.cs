using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Garage vehicle browser: Prev/Next show each vehicle on CarSelection, Select equips an owned one.
/// </summary>
public class VehicleScreen : MonoBehaviour {
	/// <summary>
	/// Vehicle index to open on; -1 opens on the equipped vehicle.
	/// </summary>
	public static int showThisVehicle = -1;

	int index;
	Text nameLabel;
	Button selectBtn;
	GameObject locked;

	void Awake() {
		nameLabel = transform.Find("Name").GetComponent<Text>();
		locked = transform.Find("Locked").gameObject;
		selectBtn = transform.Find("Select").GetComponent<Button>();
		selectBtn.onClick.AddListener(() => {
			GameData.SetVehicle(index);
			GameData.Save();
			Analytics.VehicleSelected(index);
			RefreshData();
		});
		transform.Find("Prev").GetComponent<Button>().onClick.AddListener(() => Show(index - 1));
		transform.Find("Next").GetComponent<Button>().onClick.AddListener(() => Show(index + 1));
	}

	void OnEnable() {
		Show(showThisVehicle >= 0 ? showThisVehicle : GameData.GetVehicle());
		showThisVehicle = -1;
	}

	void Show(int i) {
		int count = VehicleInfoSet.instance.data.Length;
		index = (i % count + count) % count;
		if (CarSelection.instance != null) {
			CarSelection.instance.SetCar(index);
		}
		RefreshData();
	}

	/// <summary>
	/// Reloads ownership and labels, e.g. after a purchase.
	/// </summary>
	public void RefreshData() {
		VehicleInfo v = VehicleInfoSet.instance.data[index];
		bool owned = GameData.GetVehicleAvailable(index);
		nameLabel.text = owned || !v.available_secret ? v.label : "???";
		locked.SetActive(!owned);
		selectBtn.interactable = owned && GameData.GetVehicle() != index;
	}

	/// <summary>
	/// The deep link vehicle/&lt;vehicle id&gt; opens the garage on that vehicle.
	/// </summary>
	public static void RegisterDeeplinkHandlers() {
		DeepLinks.RegisterDeeplinkHandler("vehicle", (path, args) => {
			VehicleInfo v = VehicleInfoSet.instance.GetData(path);
			if (v == null) {
				return;
			}
			showThisVehicle = v.index;
			GameManager.instance.LoadVehicleSelectionScene();
		});
	}
}
