// The pack screens under the HUD (a pack's contents, and the all-packs screen that opens them) and
// the item preview rig that renders vehicles and costumes into sprites.
using System;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class PackBuilder
{
	/// <summary>Builds PackScreen and AllPacksScreen under the HUD root, and the item preview system.</summary>
	public static void Build(Transform hud) {
		Transform pack = MapBuilder.Size(Inactive(Node(hud, "PackScreen")), 1080, 1920);
		Add<CanvasGroup>(pack, null);
		Add<Image>(pack, "BG");
		Label(pack, "Header/Text");
		ScrollRect view = Add<ScrollRect>(pack, "Scrollview");
		MapBuilder.Size(view.gameObject, 1080, 1400);
		Add<Image>(pack, "Scrollview/BG/Image");
		view.viewport = MapBuilder.Size(Node(pack, "Scrollview/Viewport"), 1080, 1400);
		view.content = MapBuilder.Size(Node(view.viewport, "Content"), 1080, 1400);
		Add<GridLayoutGroup>(view.content, null).constraintCount = 1;
		Tab(view.content);
		Label(pack, "Savings");
		Button(pack, "Buy");
		Label(pack, "Buy/BG/Text");
		Label(pack, "TransactionStatus/Text");
		Button(pack, "Back", "Back");
		Add<AllPacksScreen>(hud, "AllPacksScreen").packContentsScreen = Add<PackScreen>(pack.gameObject);

		GameObject rig = Node(null, "ItemPreviewSystem");
		Node(rig.transform, "RenderPosition");
		foreach (ItemPreviewSystem.ItemType type in Enum.GetValues(typeof(ItemPreviewSystem.ItemType))) {
			GameObject preview = Node(rig.transform, "Pool/" + type);
			Add<Pivot>(preview);
			if (type == ItemPreviewSystem.ItemType.Vehicle) {
				Add<VehiclePreviewObject>(preview);
				continue;
			}
			Add<CostumePreviewObject>(preview);
			Node(preview.transform, "Costume/Outfit");
			Add<Costume>(preview.transform, "Costume");
		}
		Inactive(Node(rig.transform, "LightingRig"));
		Add<Light>(rig.transform, "LightingRig/Key");
		Add<Camera>(rig.transform, "Camera").enabled = false;
		Add<ItemPreviewSystem>(rig);
	}

	/// <summary>The template tab PackScreen copies for each item of the largest pack.</summary>
	static void Tab(Transform content) {
		Transform tab = MapBuilder.Size(Button(content, "Stub").gameObject, 600, 400);
		foreach (string image in new[] { "BG", "ItemBG", "ItemRender", "Icon" })
			Add<Image>(tab, image);
		Label(tab, "Name");
		foreach (Type abilities in new[] { typeof(Vehicle.Ability), typeof(CrashEffect.Effect) })
			foreach (string ability in Enum.GetNames(abilities))
				if (ability != "None")
					Label(tab, "SpecialAbility/Icons/" + ability, ability);
		Label(tab, "BonusCoins/Text");
		Add<PackScreenItem>(tab.gameObject).itemTypes = Array.ConvertAll(Enum.GetNames(typeof(PackScreen.PackItem.Type)),
			type => Resources.Load<Sprite>(Global.ResourceRoot + "/Packs/Icons/" + type));
	}
}
