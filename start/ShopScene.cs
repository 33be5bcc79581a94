// Scene 4: the shop, showing the vehicle or costume page the game asked for.
using UnityEngine;
using static SceneKit;

public static class ShopScene
{
	public static void Build() {
		Add<Camera>(null, "Main Camera").tag = "MainCamera";
		Shop(null, "ShopManager");
	}

	/// <summary>ShopManager with its two pages (built inactive; its OnEnable shows one) and Back.</summary>
	public static void Shop(Transform parent, string name) {
		Transform root = Add<ShopManager>(parent, name, true).transform;
		Add<VehicleShopUI>(Inactive(Node(root, "VehicleShop")));
		Add<CostumeShopUI>(Inactive(Node(root, "CostumeShop")));
		foreach (string page in new[] { "VehicleShop", "CostumeShop" }) {
			Label(root, page + "/Name");
			Button(root, page + "/Buy", "Buy");
		}
		Button(root, "Back", "Back");
	}
}
