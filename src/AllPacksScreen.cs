using System;
using UnityEngine;
using UnityEngine.UI;

public class AllPacksScreen : MonoBehaviour {
	public static AllPacksScreen instance;
	/// <summary>
	/// Opens a pack by its product id; the open menu screen sets it.
	/// </summary>
	public static Action<string> handleOpenPack;

	public PackScreen packContentsScreen;

	/// <summary>
	/// The most items any pack holds.
	/// </summary>
	public int largestPack {
		get {
			int largest = 0;
			foreach (string id in PurchasePacks.GetPackIDs()) {
				largest = Mathf.Max(largest, PurchasePacks.GetPackFromPackProductID(id).productIDs.Length);
			}
			return largest;
		}
	}

	/// <summary>
	/// Fills the IAPShop screen with a row per pack (its name and store price); a tap goes back to
	/// the screen the shop was opened over and opens the pack from there.
	/// </summary>
	void Awake() {
		instance = this;
		string[] ids = PurchasePacks.GetPackIDs();
		Transform template = transform.parent.Find("IAPShop/Packs/Pack");
		Transform[] rows = new Transform[ids.Length];
		for (int i = 0; i < ids.Length; i++) {
			rows[i] = i == 0 ? template : Instantiate(template, template.parent);
		}
		for (int i = 0; i < ids.Length; i++) {
			string id = ids[i];
			rows[i].name = id;
			rows[i].Find("Name").GetComponent<Text>().text = PurchasePacks.GetPackFromPackProductID(id).title;
			rows[i].GetComponent<Button>().onClick.AddListener(() => {
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
				HUDManager.instance.GoToScreen(HUDManager.instance.GetLastScreen());
				if (handleOpenPack != null) {
					handleOpenPack(id);
				}
			});
		}
		StoreManager.GetStoreProducts(ids, products => {
			// The screen may have been destroyed before the products arrived.
			if (this == null) {
				return;
			}
			for (int i = 0; i < ids.Length; i++) {
				if (products.ContainsKey(ids[i])) {
					rows[i].Find("Price").GetComponent<Text>().text = products[ids[i]].price;
				}
			}
		});
	}

	void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	public void GoToPack(string packId) {
		PurchasePacks.Pack pack = PurchasePacks.GetPackFromPackProductID(packId);
		if (pack == null) {
			return;
		}
		packContentsScreen.gameObject.SetActive(true);
		packContentsScreen.Show(pack);
	}
}
