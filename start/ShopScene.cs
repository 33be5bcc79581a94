// Scene 4: the shop, showing the vehicle or costume page the game asked for.
using UnityEngine;
using static SceneKit;

public static class ShopScene
{
	public static void Build() {
		Add<Camera>(null, "Main Camera").tag = "MainCamera";
		Shop(null);
	}

	/// <summary>ShopManager with its two pages (built inactive; its OnEnable shows one) and Back.</summary>
	public static ShopManager Shop(Transform parent) {
		GameObject root = Node(parent, "ShopManager", true);
		Add<VehicleShopUI>(Inactive(Node(root.transform, "VehicleShop")));
		Add<CostumeShopUI>(Inactive(Node(root.transform, "CostumeShop")));
		foreach (string page in new[] { "VehicleShop", "CostumeShop" }) {
			Label(root.transform, page + "/Name");
			Button(root.transform, page + "/Buy", "Buy");
		}
		Button(root.transform, "Back", "Back");
		return Add<ShopManager>(root);
	}
}
