// Scene 2's after-run screens: the present, the prize, the game-over screen with its dialogs and
// offer banners, the results and the vehicle trial offer.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class AfterRunBuilder
{
	/// <summary>
	/// Each name becomes a Button under Banners, built in this order, all with the same child
	/// layout.
	/// </summary>
	static readonly string[] bannerNames = {
		"EarnCoins", "PrizeBanner", "RemoveAds", "xPromo", "RaceGhost", "WatchReplay", "MissionsBanner", "Map", "EarnLMG", "EarnMissile", "EarnShield"
	};

	public static void Build(Transform hud) {
		Transform present = GameScene.Screen(hud, HUDManager.Screen.Present);
		// The present screen's CoinPresentScreen gets the coin prefab from Prefabs; the reward
		// banner and the coin are built inactive.
		Add<CoinPresentScreen>(present, null).coinPresentObj = Prefabs.coinPresentObj;
		Label(present, "RewardBanner/Root/Text");
		Inactive(Node(present, "RewardBanner"));
		Button(present, "OpenPresent", "Open");
		// The Claim button's grandparent is the PrizeBanner node, so the whole banner starts
		// inactive.
		Inactive(Button(present, "PrizeBanner/Root/Button", "Claim a prize").transform.parent.parent.gameObject);
		Node(present, "BlingPoint");
		OscillatingMover coin = Add<OscillatingMover>(present, "Coin");
		coin.enabled = false;
		Label(coin.transform, "Text");
		Inactive(coin.gameObject);

		Transform prize = GameScene.Screen(hud, HUDManager.Screen.Prize);
		Label(prize, "Title", "You won");
		Label(prize, "Name");
		Button(prize, "Equip", "Equip");
		Add<PrizeScreen>(prize, null);
		// Back on the prize screen leads to the game-over screen.
		GameScene.GoTo(prize, "Back", HUDManager.Screen.GameOver);
		GameOver(GameScene.Screen(hud, HUDManager.Screen.GameOver));
		GameScene.Screen(hud, HUDManager.Screen.Results);

		// The vehicle trial screen hangs directly under the HUD, not under one of its screens.
		Transform trial = Add<VehicleTrialScreen>(hud, "VehicleTrial").transform;
		Button(trial, "Accept", "Accept");
		Button(trial, "Decline", "Decline");
		Label(trial, "Name");
	}

	/// <summary>The game-over screen; its animator's fade-in clip plays when it is shown (or is skipped to its end).</summary>
	static void GameOver(Transform screen) {
		Add<GameOverScreen>(screen, null);
		Add<CanvasGroup>(screen, null);
		Animator anim = Add<Animator>(screen, null);
		// onFadeInOver is hooked at 0.5 seconds on both the unnamed clip and GameOverScreenIn, so
		// it fires from whichever of the two plays.
		anim.AddEvent("", 0.5f, "onFadeInOver");
		anim.AddEvent("GameOverScreenIn", 0.5f, "onFadeInOver");
		Label(screen, "Distances/Last");
		Label(screen, "Distances/Best");
		Node(screen, "Distances/BestDistanceReward");
		foreach (string b in new[] { "Compass", "Replay", "Share", "Leaderboard", "BottomRowButtons/Home", "BottomRowButtons/GhostChallenge",
			"BottomRowButtons/IAP", "BottomRowButtons/Restart", "BottomRowButtons/RestartPowerups" })
			Button(screen, b, b.Substring(b.LastIndexOf('/') + 1));
		foreach (string n in new[] { "Fader", "Leaderboard/GPGLeaderboard", "Leaderboard/GPGSignIn", "Leaderboard/Image" })
			Node(screen, n);
		Label(screen, "Present/Text");
		Label(screen, "TransactionStatus/Text");
		Inactive(Node(screen, "TransactionStatus"));
		GameScene.Dialog(screen, "PopupOfferDialog", 2);
		GameScene.Dialog(screen, "ReviveDialog", 2);
		GameScene.Dialog(screen, "MissionCompletePopup", 1);
		Popup(screen, "RetryGhostPopup", "Retry", "Cancel");
		Popup(screen, "ShareMenu", "Dialog/Options/ReplayKit", "Dialog/Options/ToLeaderboards", "Dialog/Options/ShareReplay");
		Label(screen, "ShareFeedback/Text");
		Popup(screen, "ShareFeedback", "Ok");

		// Banners holds the BannerSystem. Every banner gets a coin label and a button image under
		// OnAppear, and a title and subtitle under Fill.
		Transform banners = Add<BannerSystem>(screen, "Banners").transform;
		foreach (string name in bannerNames) {
			Transform b = Button(banners, name).transform;
			Label(b, "OnAppear/Coin/Text");
			Add<Image>(b, "OnAppear/Button");
			Label(b, "Fill/Title");
			Label(b, "Fill/Subtitle");
		}
	}

	/// <summary>A PopupDialog (built inactive) whose buttons report 1, 2, … in this order.</summary>
	static void Popup(Transform parent, string name, params string[] buttons) {
		Transform popup = Add<PopupDialog>(parent, name).transform;
		foreach (string b in buttons)
			Button(popup, b, b.Substring(b.LastIndexOf('/') + 1));
		// The popup is made inactive after its buttons are added, so it stays hidden until opened.
		Inactive(popup.gameObject);
	}
}
