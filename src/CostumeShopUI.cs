using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop page of one costume: its name and, while not owned, a Buy button.
/// </summary>
public class CostumeShopUI : MonoBehaviour {
	/// <summary>
	/// Costume index to open on; -1 opens on the equipped costume.
	/// </summary>
	public static int showThisCostume = -1;

	CostumeItemInfo costume;
	Button buyBtn;

	void Awake() {
		buyBtn = transform.Find("Buy").GetComponent<Button>();
		buyBtn.onClick.AddListener(() => StoreManager.RequestProductPayment(costume.GetId()));
	}

	void OnEnable() {
		costume = CostumeInfoSet.instance.data[showThisCostume >= 0 ? showThisCostume : GameData.GetCostume(GameData.GetDriver())];
		transform.Find("Name").GetComponent<Text>().text = costume.label;
	}

	void Update() {
		buyBtn.gameObject.SetActive(!GameData.GetCostumeAvailable(costume.index));
	}
}
