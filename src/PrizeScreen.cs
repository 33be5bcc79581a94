using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prize screen: on opening it spends PRIZE_COST coins on a random prize vehicle or costume
/// the player does not own yet and shows its name; Equip selects it, and leaving reports whether
/// it was equipped.
/// </summary>
public class PrizeScreen : MonoBehaviour {
	const int PRIZE_COST = 200;

	Text nameLabel;
	Button equipBtn;
	VehicleInfo vehicle;
	CostumeItemInfo costume;
	bool equipped;

	void Awake() {
		nameLabel = transform.Find("Name").GetComponent<Text>();
		equipBtn = transform.Find("Equip").GetComponent<Button>();
		equipBtn.onClick.AddListener(Equip);
	}

	void OnEnable() {
		equipped = false;
		VehicleInfo[] cars = GameData.GetEligiblePrizeCars();
		CostumeItemInfo[] costumes = GameData.GetEligiblePrizeCostumes();
		bool award = GameData.GetTotalCoinCount() >= PRIZE_COST && cars.Length + costumes.Length > 0;
		nameLabel.text = string.Empty;
		equipBtn.interactable = award;
		if (!award) {
			return;
		}
		int pick = Random.Range(0, cars.Length + costumes.Length);
		if (pick < cars.Length) {
			vehicle = cars[pick];
			GameData.SetVehicleUnlocked(vehicle.index);
			nameLabel.text = vehicle.label;
		} else {
			costume = costumes[pick - cars.Length];
			GameData.SetCostumeUnlocked(costume.index);
			nameLabel.text = costume.label;
		}
		GameData.SpendCoinsOnPrize(PRIZE_COST);
		GameData.Save();
		CommonScreen.instance.UpdateCoinDisplay();
	}

	void Equip() {
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		if (vehicle != null) {
			GameData.SetVehicle(vehicle.index);
		} else {
			GameData.SetDriver(costume.driver);
			GameData.SetCostume(costume.driver, costume.index);
		}
		GameData.Save();
		equipped = true;
		equipBtn.interactable = false;
	}

	void OnDisable() {
		if (vehicle != null) {
			Analytics.PrizeAwarded(vehicle.index, equipped);
		} else if (costume != null) {
			Analytics.PrizeCostumeAwarded(costume.index, equipped);
		}
		vehicle = null;
		costume = null;
	}
}
