// Scene 2's menu side of the HUD: the start screen with its splash, landing and main panels, and the
// screens opened from it (settings, credits, more games, missions, power-ups, shops, challenge).
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class MenuBuilder
{
	public static void Build(Transform hud) {
		Transform menu = GameScene.Screen(hud, HUDManager.Screen.MainMenu);
		StartScreen start = Add<StartScreen>(menu, null);
		// The menu's animation ends both after "OpenMain" and after each showing of the menu.
		Animator anim = Add<Animator>(menu, null);
		anim.AddEvent("OpenMain", 0.5f, "onAnimationInOver");
		anim.AddEvent("", 0.5f, "onAnimationInOver");
		start.easterEggMask = LayerMask.GetMask("Default");
		start.challengeScreen = Challenge(hud);

		Transform main = Node(menu, "Main").transform;
		Node(main, "Logos");
		Transform note = Button(Add<NotificationArea>(main, "NotificationArea").transform, "Template").transform;
		Label(note, "Title");
		Label(note, "Sub");
		Add<Image>(note, "Icon");
		foreach (string b in new[] { "SettingsButton", "IAPShopButton", "AutoRecordButton", "CompassButton" })
			Button(main, b, b);
		// No script wires the map button: the scene's own listener opens the map over the menu.
		Button(main, "MapButton", "Map").onClick.AddListener(() => GameManager.instance.worldMap.OpenMap());
		Node(main, "ButtonRow/Customization");
		Button(main, "ButtonRow/Garage/Play", "Garage");
		Node(main, "ButtonRow/Start");
		Button(main, "ButtonRow/Start2/Empty", "Power-ups");
		Button(main, "ButtonRow/Start2/Add", "Add power-up");
		Button(main, "ButtonRow/Start2/Play", "Play");
		Transform special = Add<SpecialWindow>(main, "ButtonRow/Start2/Special").transform;
		foreach (string ability in new[] { "Money", "Missiles", "Shield", "LMG", "Armor" })
			Label(special, ability, ability);

		Transform landing = Node(menu, "Landing").transform;
		Button(landing, "SettingsButton", "Settings");
		Button(landing, "PowerupButton", "Power-ups");
		Button(landing, "Play", "Play");

		Transform splash = Node(menu, "Splash").transform;
		Button(splash, "TapIcon/ControllerButton", "Tap to start").onClick.AddListener(start.EnterMain);
		Label(splash, "Present/Text");

		Transform settings = GameScene.Screen(hud, HUDManager.Screen.Settings);
		GameScene.GoTo(settings, "Back", HUDManager.Screen.MainMenu);
		GameScene.GoTo(settings, "MoreGames", HUDManager.Screen.MoreGames);
		GameScene.GoTo(settings, "Credits", HUDManager.Screen.Credits);
		GameScene.GoTo(GameScene.Screen(hud, HUDManager.Screen.Credits), "Back", HUDManager.Screen.Settings);
		Transform missions = GameScene.Screen(hud, HUDManager.Screen.Missions);
		foreach (string line in new[] { "Rank", "Mission0", "Mission1", "Mission2" })
			Label(missions, line);
		Add<MissionsScreen>(missions, null);
		GameScene.Back(missions);
		// One row per pack is copied from this one by AllPacksScreen.
		Transform shop = GameScene.Screen(hud, HUDManager.Screen.IAPShop);
		Label(Button(shop, "Packs/Pack").transform, "Name");
		Label(shop, "Packs/Pack/Price");
		GameScene.Back(shop);

		Transform more = Add<DraranorScreen>(hud, "MoreGames").transform;
		Button(more, "Back", "Back");
		foreach (string code in new[] { "DI", "CS", "FB", "FR", "FT", "FS" })
			Button(more, "Landscape/Scroll View/Viewport/Content/" + code, code);
		Button(more, "Landscape/Twitter");
		Button(more, "Landscape/Facebook");

		Transform powerups = Add<PowerupSelectScreen>(hud, "PowerupSelectScreen").transform;
		foreach (string ability in new[] { "Armor", "Shield", "LMG", "Missiles" })
			Button(powerups, "List/" + ability, "0");
		Button(powerups, "Back", "Back");

		ShopScene.Shop(hud, "ShopPanel");
	}

	/// <summary>The replay challenge panel (inactive until a challenge link arrives).</summary>
	static ChallengeScreen Challenge(Transform hud) {
		ChallengeScreen challenge = Add<ChallengeScreen>(hud, "ChallengeScreen");
		Button(challenge.transform, "Accept", "Accept");
		Button(challenge.transform, "Close", "Close");
		Label(challenge.transform, "Distance");
		Inactive(challenge.gameObject);
		return challenge;
	}
}
