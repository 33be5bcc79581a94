using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>After a run: the present and the game-over screen.</summary>
[Collection("Engine")]
public class AfterRunTests
{
	const string GO = "HUD/GameOver/";
	/// <summary>
	/// Which play button a launch shows depends on the save, so callers pass the one they expect
	/// and Over picks whichever exists.
	/// </summary>
	const string landing = "HUD/MainMenu/Landing/Play", main = "HUD/MainMenu/Main/ButtonRow/Start2/Play";
	/// <summary>
	/// The run drives for 5 seconds before the crash command, then gets 3 seconds for the game-over
	/// screen to come up before the next tap.
	/// </summary>
	static readonly string[] splash = { "tap HUD/MainMenu/Splash/TapIcon/ControllerButton", "wait 2" }, crash = { "wait 5", "crash", "wait 3" };
	/// <summary>
	/// Opens the present, takes the prize it leads to, and backs out of the prize screen to game
	/// over.
	/// </summary>
	static readonly string[] present = { "tap HUD/Present/OpenPresent", "wait 3", "tap HUD/Present/PrizeBanner/Root/Button", "wait 1", "tap HUD/Prize/Back", "wait 3" };

	/// <summary>The start program: the launch's first run (from the menu's play button) crashed, then the
	/// commands; the printed screens.</summary>
	static string[] Start(string data, string play, out string errors, params string[] commands) {
		StartRun r = StartRun.Run(data, ["wait 5", .. splash, "tap " + play, .. crash, .. commands, "quit"]);
		// An exception or a command's "no active" report fails every test that launches the
		// program.
		Assert.DoesNotContain("[Exception]", r.errors);
		Assert.DoesNotContain("no active", r.output);
		errors = r.errors;
		// Each screen dump starts with "scene ", so s[0] holds what came before the first dump and
		// s[i] is the i-th dump, beginning with its scene number.
		return r.output.Split("scene ");
	}

	/// <summary>In-process: a fresh save with the trial offer declined, setup (by default the present
	/// collected), then its first run crashed; the service stand-ins' lines.</summary>
	static string Over(Action setup = null) {
		// Sets the private flag directly so the in-process run never stops on the trial offer.
		typeof(VehicleTrialScreen).GetField("declined", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
		// Statics outlive a test in this process, so a restart, pack, revive or replay flag left
		// by one test is cleared before the next boots.
		StartScreen.quickRestart = StartScreen.bShowPackOnOpen = GameManager.reviving = BrakesReplayManager.bReplayNext = BrakesReplayManager.bChallengeNext = false;
		// Rewarded video starts unavailable; a setup that needs it turns it on after Boot.
		AdMediation.SetRewardedVideoAvailable(false);
		Host.Boot();
		(setup ?? GameData.SetPresentCollected)();
		Do(splash);
		return Do(["tap " + (Commands.Find(landing) != null ? landing : main), .. crash]);
	}

	/// <summary>In-process commands as the start takes them; fails on a missing button or an exception.</summary>
	static string Do(params string[] commands) {
		TextWriter err = Console.Error;
		StringWriter output = new StringWriter(), errors = new StringWriter();
		Console.SetError(errors);
		try {
			foreach (string c in commands)
				Commands.Run(c, output);
		} finally {
			Console.SetError(err);
		}
		// Any text on the command writer counts as a failed command, such as a missing button.
		Assert.Equal("", output.ToString());
		Assert.DoesNotContain("[Exception]", errors.ToString());
		return errors.ToString();
	}

	static string Text(string path) {
		// Null when nothing is found at the path.
		return Commands.Find(path)?.GetComponent<Text>().text;
	}

	static int Last(string screen) {
		// Throws when the dump has no Last distance, so a missing results line fails the test.
		return int.Parse(Regex.Match(screen, "Distances/Last: (\\d+)").Groups[1].Value);
	}

	[Fact]
	public void ResultsShowTheRunAndTheBestAndANewBestPaysOnce() {
		string data = StartRun.NewDataFolder(), errors;
		string[] s = Start(data, landing, out errors, [.. present, "screen", "tap " + GO + "BottomRowButtons/Restart", "wait 1", "tap HUD/VehicleTrial/Decline",
			"wait 5", "crash", "wait 3", "screen", "tap " + GO + "Compass", "wait 1", "tap HUD/Missions/Back", "wait 2"]);
		// The first run has no earlier best to show.
		Assert.DoesNotContain("Distances/Best", s[1]);
		// Either reading, since a minute can tick over between collecting and printing.
		Assert.Matches("Present/Text: Next present in (6h 0m|5h 59m)\n", s[1]);
		int best = Last(s[2]);
		// The second run must go farther, so it sets a new best.
		Assert.True(best > Last(s[1]));
		Assert.Contains("Distances/Best: Best: " + best + " m", s[2]);
		Assert.Contains("Coins/Text: 20\n", s[2]);
		// The prize from the present was left unequipped.
		Assert.Contains(", Equipped=False}", errors);
		Assert.Contains("CustomEvent GameOver {type=Normal", errors);
		Assert.Contains("CustomEvent GameOver {type=NewBestDistance", errors);
		// This launch starts from the main menu's play button, since the save now holds finished
		// runs.
		s = Start(data, main, out errors, "screen");
		Assert.Contains("Distances/Best: Best: " + best + " m", s[1]);
		// The present's 200 went on the prize, which was left unequipped; the new best added 20.
		Assert.Contains("Coins/Text: 20\n", s[1]);
	}

	[Fact]
	public void TheLeaderboardButtonSignsInAndNoScoreGoesOutSignedOut() {
		// No score goes out while signed out.
		Assert.DoesNotContain("[Leaderboards]", Over());
		// Signed out, the screen offers sign-in in place of the leaderboard.
		Assert.Null(Commands.Find(GO + "Leaderboard/GPGLeaderboard"));
		Assert.Contains("[GameCenter_GPGSManager] SignIn: no account service, still signed out", Do("tap " + GO + "Leaderboard"));
		Assert.NotNull(Commands.Find(GO + "Leaderboard/GPGSignIn"));
	}

	[Fact]
	public void LeavingGoesHomeOrRestartsAsTheTrialRulesSay() {
		string errors;
		string[] s = Start(StartRun.NewDataFolder(), landing, out errors, [.. present, "tap " + GO + "Banners/MissionsBanner", "wait 1", "screen", "tap HUD/Missions/Back", "wait 1",
			"tap " + GO + "BottomRowButtons/Restart", "wait 1", "screen", "tap HUD/VehicleTrial/Accept", "wait 2", "screen", "wait 3", "crash", "wait 3",
			"tap " + GO + "BottomRowButtons/Home", "wait 3", "screen", "tap " + main, "wait 5", "crash", "wait 3",
			"tap " + GO + "BottomRowButtons/Restart", "wait 5", "crash", "wait 3", "tap " + GO + "BottomRowButtons/Restart", "wait 3", "screen"]);
		Assert.StartsWith("2\nhud Missions", s[1]);
		// Launched as a process, the offer is not declined beforehand, so a restart stops on it.
		Assert.StartsWith("2\nhud VehicleTrial", s[2]);
		Assert.Contains("CustomEvent Trial {vehicleId=vehicle.", errors);
		Assert.StartsWith("2\nhud Game", s[3]);
		Assert.Contains("HUD/CommonScreen/Distance: ", s[3]);
		Assert.StartsWith("2\nhud MainMenu", s[4]);
		Assert.StartsWith("3\n", s[5]);
	}

	[Fact]
	public void APackAskedForGoesBackToTheMenuWithThePackQueued() {
		Over();
		AllPacksScreen.handleOpenPack("pack.christmas3");
		Assert.Equal("pack.christmas3", StartScreen.showThisPackOnOpen);
		Do("wait 3");
		Assert.Equal(HUDManager.Screen.MainMenu, HUDManager.instance.GetCurrentScreen());
		Assert.NotNull(Commands.Find("HUD/PackScreen"));
	}

	[Fact]
	public void ReplayAndGhostQueueTheRunForTheNextOne() {
		Over();
		BrakesReplay recorded = BrakesReplayManager.currentReplay;
		float total = GameData.GetTravelledDistanceTotal();
		Do("tap " + GO + "Replay", "wait 1");
		Vehicle car = GameManager.instance.playerVehicle;
		Assert.True(BrakesReplayManager.PlayingReplay() && car.bGhost);
		Host.RunUntil(() => car.crashed, 30);
		// The replayed run ends within 1 m short of the recorded distance.
		Assert.InRange(GameData.travelledDistance, recorded.distance - 1, recorded.distance);
		Assert.Contains("CustomEvent GameOver {type=Replay}", Do("wait 8"));
		Assert.Equal(recorded.distance.ToString("F0"), Text(GO + "Distances/Last"));
		// A replay adds nothing to the travelled total.
		Assert.Equal(total, GameData.GetTravelledDistanceTotal());
		Do("tap " + GO + "BottomRowButtons/GhostChallenge", "wait 1");
		Assert.True(BrakesReplayManager.ChallengingReplay() && !GameManager.instance.playerVehicle.bGhost);
		// The challenge races the same replay object that was recorded.
		Assert.Same(recorded, BrakesReplayManager.ghostReplay);
	}

	[Fact]
	public void ShareIsNotOfferedWithoutAVerifiedConfig() {
		Over();
		Assert.Null(Commands.Find(GO + "Share"));
		Assert.False(UnityEngine.Object.FindObjectOfType<GameOverScreen>().transform.Find("ShareMenu/Dialog/Options/ShareReplay").gameObject.activeSelf);
	}

	[Fact]
	public void TappedBannersGiveCoinsSecondsTheRemoveAdsOfferAndThePromotion() {
		XPromo x = XPromo.instance;
		// XPromo is a shared instance; the finally unloads it so later tests, which expect no
		// xPromo banner, do not see it.
		try {
			Over(() => {
				GameData.SetPresentCollected();
				AdMediation.SetRewardedVideoAvailable(true);
				x.loaded = x.available = true;
				x.game = "Other";
				x.url = "https://example.invalid/other";
			});
			int coins = GameData.GetTotalCoinCount();
			Assert.Contains("[AdMediation] ShowRewardedVideo DefaultRewardedVideo: shown, reward Credits 20", Do("tap " + GO + "Banners/EarnCoins", "wait 2"));
			Assert.Equal(coins + 20, GameData.GetTotalCoinCount());
			Assert.Equal((coins + 20).ToString(), Text("HUD/CommonScreen/Coins/Text"));
			AdMediation.SetRewardedVideoAvailable(true);
			Do("tap " + GO + "Banners/EarnShield", "wait 1", "tap " + GO + "Banners/RemoveAds", "wait 1");
			Assert.Contains("[StoreManager] RequestProductPayment rider.removeads: failed, unpaid", Do("tap HUD/DynamicDialog/Panel/Buttons/Button0", "wait 1"));
			Assert.Equal("Purchase failed", Text(GO + "TransactionStatus/Text"));
			Do("tap " + GO + "Banners/xPromo", "tap HUD/DynamicDialog/Panel/Buttons/Button0");
			Assert.Contains("https://example.invalid/other", EngineHost.openUrlLog);
			Do("tap " + GO + "BottomRowButtons/Restart", "wait 2");
			// The shield earned from the banner is active on the next run.
			Assert.True(GameManager.instance.playerVehicle.abilityManager.IsActive(Vehicle.Ability.Shield));
		} finally {
			x.loaded = false;
		}
	}

	[Fact]
	public void MissionPopupsShowOneAfterAnotherAndOkGivesTheReward() {
		int coins = 0;
		// Stats far past every target make all three assigned missions complete in this run.
		Over(() => {
			GameData.SetPresentCollected();
			GameData.travelledDistance = 1000;
			GameData.ApplySessionStats();
			MissionsSystem.StartRound();
			foreach (string stat in new[] { "runs", "distance" })
				MissionsSystem.Stats[stat] = 100000;
			coins = GameData.GetTotalCoinCount();
		});
		// The run's own game-over screen shows them, before its banners.
		Assert.Null(Commands.Find(GO + "Banners/MissionsBanner"));
		for (int i = 1; i <= 4; i++) {
			Assert.Equal(i < 4 ? "Mission Complete!" : "Rank Up!", Text(GO + "MissionCompletePopup/Panel/Title"));
			string errors = Do("tap " + GO + "MissionCompletePopup/Panel/Buttons/Button0", "wait 1");
			// Each mission pays 20 and the rank-up pays nothing more: after the second popup
			// coins+40, after the fourth still coins+60.
			Assert.Equal(coins + 20 * Math.Min(i, 3), GameData.GetTotalCoinCount());
			Assert.Equal(i == 3, errors.Contains("CustomEvent CompletedAssignedMissions"));
			Assert.Equal(i == 4, errors.Contains("CustomEvent ClaimedRewardForMissions") && errors.Contains("CustomEvent RequestedNewMissions"));
		}
		Assert.Null(Commands.Find(GO + "MissionCompletePopup"));
		Assert.Contains("\"rank\":1,", PlayerPrefs.GetString("GameData"));
		Do("tap " + GO + "Compass", "wait 1");
		// The new round's missions start from zero.
		Assert.Equal("Play 5 runs: 0/5", Text("HUD/Missions/Mission0"));
	}

	[Fact]
	public void AnOfferedReviveSpendsItsCoinsAndRestartsTheRun() {
		try {
			Over(() => {
				GameData.SetPresentCollected();
				// The revive's price; spending it leaves 0 coins.
				GameData.AddPresentCoins(20);
				RemoteSettings.SetForTest("revives", true);
				// Both statics are reset in the finally so no later run is offered a revive.
				GameOverScreen.forceReviveOffer = true;
			});
			Assert.Equal("Revive?", Text(GO + "ReviveDialog/Panel/Title"));
			Do("tap " + GO + "ReviveDialog/Panel/Buttons/Button1", "wait 1");
			Assert.Equal(HUDManager.Screen.ReviveStart, HUDManager.instance.GetCurrentScreen());
			Assert.Equal(0, GameData.GetTotalCoinCount());
		} finally {
			RemoteSettings.SetForTest("revives", null);
			GameOverScreen.forceReviveOffer = false;
		}
	}

	[Fact]
	public void ThePrizeSpends200CoinsOnAnUnownedPrizeThatCanBeEquipped() {
		CostumeItemInfo prize = null;
		Over(() => {
			// With every eligible car owned and every eligible costume but one, the prize can only
			// be that costume.
			Array.ForEach(GameData.GetEligiblePrizeCars(), v => GameData.SetVehicleUnlocked(v.index));
			prize = GameData.GetEligiblePrizeCostumes()[1];
			Array.ForEach(GameData.GetEligiblePrizeCostumes(), c => { if (c != prize) GameData.SetCostumeUnlocked(c.index); });
		});
		Do("tap HUD/Present/OpenPresent", "wait 3", "tap HUD/Present/PrizeBanner/Root/Button", "wait 1");
		Assert.Equal(prize.label, Text("HUD/Prize/Name"));
		// The present's 200 coins went on the prize.
		Assert.Equal("0", Text("HUD/CommonScreen/Coins/Text"));
		Assert.Contains("PrizeCostume {costumeId=" + prize.id + ", Equipped=True}", Do("tap HUD/Prize/Equip", "tap HUD/Prize/Back", "wait 1"));
		Assert.Equal(HUDManager.Screen.GameOver, HUDManager.instance.GetCurrentScreen());
		Assert.Null(Commands.Find(GO + "Banners/PrizeBanner"));
		// Reloading the save shows the unlock and the equipped driver and costume were stored, not
		// just held in memory.
		GameData.Load();
		Assert.True(GameData.GetCostumeAvailable(prize.index) && GameData.GetDriver() == prize.driver && GameData.GetCostume(prize.driver) == prize.index);
		Assert.Equal(0, GameData.GetTotalCoinCount());
	}

	[Fact]
	public void ThePresentOpensForItsCoinsAndTheyStayInTheSave() {
		string data = StartRun.NewDataFolder(), errors;
		string[] s = Start(data, landing, out errors, "screen", "tap HUD/Present/OpenPresent", "wait 3", "screen");
		Assert.StartsWith("2\nhud Present", s[1]);
		Assert.Contains("HUD/Present/Coin/Text: 200\n", s[2]);
		Assert.Contains("HUD/Present/PrizeBanner/Root/Button [button]", s[2]);
		Assert.DoesNotContain("OpenPresent [button]", s[2]);
		Assert.Contains("PresentCollected {currency=coins, ammount=200}", errors);
		s = Start(data, landing, out errors, "screen");
		Assert.StartsWith("2\nhud GameOver", s[1]);
		Assert.Matches("Present/Text: Next present in (6h 0m|5h 59m)\n", s[1]);
		Assert.Contains("Coins/Text: 200\n", s[1]);
	}

	[Fact]
	public void LaterPresentsGive100150Or200AndASecondPressGoesToGameOver() {
		foreach ((int seed, int value) in new[] { (1, 100), (0, 150), (8, 200) }) {
			Over(() => {
				GameData.SetPresentCollected();
				GameData.Save();
				// Moving lastPresent back makes the next present due at once, and it counts as the
				// second.
				PlayerPrefs.SetString("GameData", Regex.Replace(PlayerPrefs.GetString("GameData"), "\"lastPresent\":\\d+", "\"lastPresent\":1"));
				GameData.Load();
			});
			int coins = GameData.GetTotalCoinCount();
			// The seed fixes which amount the present gives.
			UnityEngine.Random.InitState(seed);
			Do("tap HUD/Present/OpenPresent", "wait 3");
			Assert.Equal(value.ToString(), Text("HUD/Present/Coin/Text"));
			Assert.Equal(coins + value, GameData.GetTotalCoinCount());
			Assert.Contains("\"presents\":2,", PlayerPrefs.GetString("GameData"));
			// Only a 200-coin present leads on to a prize.
			Assert.Equal(value == 200, Commands.Find("HUD/Present/PrizeBanner") != null);
			if (value < 200) {
				Assert.Equal("+" + value + " coins!", Text("HUD/Present/RewardBanner/Root/Text"));
				// Pressing again on a plain coin present closes it to game over.
				Do("tap HUD/Present/OpenPresent", "wait 1");
				Assert.Equal(HUDManager.Screen.GameOver, HUDManager.instance.GetCurrentScreen());
			}
		}
	}

	[Fact]
	public void ANewBestPaysItsBonusOnceAndOnlyOverAnEarlierBest() {
		foreach (float best in new[] { 0f, 10f, 1000f }) {
			int coins = 0;
			Over(() => {
				GameData.SetPresentCollected();
				GameData.travelledDistance = best;
				GameData.ApplySessionStats();
				// The bonus is judged against the best at the run's start, so that is set along
				// with the saved stats.
				GameManager.instance.bestDistanceAtStart = best;
				coins = GameData.GetTotalCoinCount();
			});
			// No bonus with no earlier best (0), and none when the run falls short of the best
			// (1000); only 10 is beaten.
			int bonus = best == 10 ? 20 : 0;
			Assert.Equal(coins + bonus, GameData.GetTotalCoinCount());
			Assert.Equal(bonus > 0, UnityEngine.Object.FindObjectOfType<GameOverScreen>().transform.Find("Distances/BestDistanceReward").gameObject.activeSelf);
			Assert.Equal(best > 0, Commands.Find(GO + "Distances/Best") != null);
			Do("tap " + GO + "Banners/MissionsBanner", "wait 1", "tap HUD/Missions/Back", "wait 1");
			// Leaving and returning to the screen pays the bonus only once.
			Assert.Equal(coins + bonus, GameData.GetTotalCoinCount());
		}
	}

	[Fact]
	public void EachBannerShowsWhenItsRuleSays() {
		Over();
		GameOverScreen screen = UnityEngine.Object.FindObjectOfType<GameOverScreen>();
		// Reads private banner fields; the names must match those fields exactly as written.
		Func<string, BannerSystem.Banner> banner = f => (BannerSystem.Banner)typeof(GameOverScreen).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
		BannerSystem.Banner prize = banner("prizeBanner"), removeAds = banner("removeAdsbanner");
		string[] ads = { "earnCoinsBanner", "lmgBanner", "missileBanner", "shieldBanner" };
		// With no rewarded video, no ad banner is shown or eligible.
		Assert.All(ads, a => Assert.False(banner(a).active || banner(a).eligible));
		AdMediation.SetRewardedVideoAvailable(true);
		Assert.All(ads, a => Assert.True(banner(a).eligible));
		Assert.True(Commands.Find(GO + "Banners/RaceGhost") != null && Commands.Find(GO + "Banners/WatchReplay") != null);
		Assert.True(Commands.Find(GO + "Banners/MissionsBanner") != null && Commands.Find(GO + "Banners/xPromo") == null);
		Assert.False(prize.eligible);
		GameData.AddPresentCoins(170);
		Assert.True(prize.eligible);
		// 170 of the 200 present coins needed leaves 30.
		Assert.Equal("30 coins to a prize", prize.root.Find("Fill/Subtitle").GetComponent<Text>().text);
		GameData.AddPresentCoins(30);
		Assert.True(prize.eligible);
		Assert.Equal("Win a prize!", prize.root.Find("Fill/Title").GetComponent<Text>().text);
		Array.ForEach(GameData.GetEligiblePrizeCars(), v => GameData.SetVehicleUnlocked(v.index));
		Array.ForEach(GameData.GetEligiblePrizeCostumes(), c => GameData.SetCostumeUnlocked(c.index));
		// With every prize already owned, the prize banner is no longer eligible.
		Assert.False(prize.eligible);
		Assert.True(removeAds.eligible);
		StoreManager.ApproveNextPayment();
		StoreManager.RequestProductPayment("fb.armor.1");
		Do("wait 1");
		// Any approved purchase, even of another product, ends the remove-ads offer.
		Assert.False(removeAds.eligible);
	}
}
