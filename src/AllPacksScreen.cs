using System;
using UnityEngine;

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

	void Awake() {
		instance = this;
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
