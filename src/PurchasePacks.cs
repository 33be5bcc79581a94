/*
 * Parses the pack list from JSON on first use and keeps it, then looks packs up by their
 * productID.
 */
using System;
using UnityEngine;

/// <summary>The store packs from Resources/PurchasePacks.json.</summary>
public static class PurchasePacks {

	[Serializable]
	public class Pack {
		public string productID, title;
		public string[] productIDs;
	}

	[Serializable]
	class PackList {
		public Pack[] packs;
	}

	static Pack[] packs;

	static Pack[] All {
		get {
			if (packs == null)
				packs = JsonUtility.FromJson<PackList>(Resources.Load<TextAsset>("PurchasePacks").text).packs;
			return packs;
		}
	}

	/// <summary>
	/// Returns null when no pack has that productID. When there are duplicates, the first one in
	/// file order is returned.
	/// </summary>
	public static Pack GetPackFromPackProductID(string productID) { return Array.Find(All, p => p.productID == productID); }

	public static string[] GetPackIDs() { return Array.ConvertAll(All, p => p.productID); }
}
