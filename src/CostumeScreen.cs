using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Garage costume browser: Prev/Next step through the costumes, Select equips an owned one.
/// </summary>
public class CostumeScreen : MonoBehaviour {
	/// <summary>
	/// Costume index to open on; -1 opens on the equipped costume.
	/// </summary>
	public static int showThisCostume = -1;

	int index;
	Text nameLabel;
	Button selectBtn;
	GameObject locked;

	void Awake() {
		nameLabel = transform.Find("Name").GetComponent<Text>();
		locked = transform.Find("Locked").gameObject;
		selectBtn = transform.Find("Select").GetComponent<Button>();
		selectBtn.onClick.AddListener(() => {
			CostumeItemInfo c = CostumeInfoSet.instance.data[index];
			GameData.SetDriver(c.driver);
			GameData.SetCostume(c.driver, index);
			GameData.Save();
			Analytics.CostumeSelected(index);
			RefreshData();
		});
		transform.Find("Prev").GetComponent<Button>().onClick.AddListener(() => Show(index - 1));
		transform.Find("Next").GetComponent<Button>().onClick.AddListener(() => Show(index + 1));
	}

	void OnEnable() {
		Show(showThisCostume >= 0 ? showThisCostume : GameData.GetCostume(GameData.GetDriver()));
		showThisCostume = -1;
	}

	void Show(int i) {
		int count = CostumeInfoSet.instance.data.Length;
		index = (i % count + count) % count;
		RefreshData();
	}

	/// <summary>
	/// Reloads ownership and labels, e.g. after a purchase.
	/// </summary>
	public void RefreshData() {
		CostumeItemInfo c = CostumeInfoSet.instance.data[index];
		bool owned = GameData.GetCostumeAvailable(index);
		bool equipped = GameData.GetDriver() == c.driver && GameData.GetCostume(c.driver) == index;
		nameLabel.text = c.label;
		locked.SetActive(!owned);
		selectBtn.interactable = owned && !equipped;
	}

	/// <summary>
	/// The deep link costume/&lt;costume id&gt; opens the garage on that costume.
	/// </summary>
	public static void RegisterDeeplinkHandlers() {
		DeepLinks.RegisterDeeplinkHandler("costume", (path, args) => {
			CostumeItemInfo c = CostumeInfoSet.instance.GetData(path);
			if (c == null) {
				return;
			}
			showThisCostume = c.index;
			GameManager.instance.LoadCostumeSelectionScene();
		});
	}
}
