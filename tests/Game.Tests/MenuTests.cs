/*
 * Checks the start flow end to end in two ways. Separate runs take typed commands, and their
 * printed screens are split on "scene ". In-process boots through Host let tests call the HUD, the
 * save and static hooks directly. Travelled writes a save in this process that later runs or boots
 * load. Run feeds commands to the in-process command runner and collects what they print. Each
 * separate run also checks that no exception was logged.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Boot, the save, the main menu, deep links and the more-games page, from the start.</summary>
[Collection("Engine")]
public class MenuTests
{
	/// <summary>
	/// On a fresh save this tap leaves the splash for the Landing screen. On a save with progress
	/// it leads to the Main screen instead.
	/// </summary>
	const string Tap = "tap HUD/MainMenu/Splash/TapIcon/ControllerButton";

	/// <summary>A save folder with 5 m travelled and the last present collected 3h 59m 15s ago, written in this process.</summary>
	static string Travelled() {
		// Resetting the engine and pointing it at the new folder before Load makes the save start
		// fresh in that folder.
		string data = StartRun.NewDataFolder();
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(data);
		GameData.Load();
		GameData.AddDistanceFromAds(5f);
		GameData.SetPresentCollected();
		GameData.Save();
		// The regex swaps the digits after lastPresent in the saved JSON string for a Unix time
		// 14355 s before now. PlayerPrefs.Save then writes the result back to the folder.
		long ago = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 14355;
		PlayerPrefs.SetString("GameData", Regex.Replace(PlayerPrefs.GetString("GameData"), "\"lastPresent\":\\d+", "\"lastPresent\":" + ago));
		PlayerPrefs.Save();
		return data;
	}

	/// <summary>
	/// All commands share one writer, so the result is everything they printed, in order.
	/// </summary>
	static string Run(params string[] commands) {
		StringWriter output = new StringWriter();
		foreach (string c in commands)
			Commands.Run(c, output);
		return output.ToString();
	}

	[Fact]
	public void FirstRunShowsTheSplashThenLanding() {
		// Settings and the powerup screen are each opened twice from Landing. This checks that
		// Back and reopening both work.
		StartRun run = StartRun.Run(StartRun.NewDataFolder(), "wait 5", "screen", Tap, "wait 2", "screen",
			"tap HUD/MainMenu/Landing/SettingsButton", "wait 1", "screen", "tap HUD/Settings/Back", "wait 1",
			"tap HUD/MainMenu/Landing/SettingsButton", "wait 1", "screen", "tap HUD/Settings/Back", "wait 1",
			"tap HUD/MainMenu/Landing/PowerupButton", "wait 1", "screen", "tap HUD/PowerupSelectScreen/Back", "wait 1",
			"tap HUD/MainMenu/Landing/PowerupButton", "wait 1", "screen", "quit");
		// Index 0 holds the text before the first screen, so screens[1] is the first screen taken.
		string[] screens = run.output.Split("scene ");
		Assert.Contains("hud MainMenu", screens[1]);
		// A fresh save has no wait for the present, so the splash shows Ready!
		Assert.Contains("Splash/Present/Text: Ready!", screens[1]);
		Assert.Contains("Landing/Play [button]", screens[2]);
		Assert.DoesNotContain("Main/", screens[2]);
		Assert.Contains("hud Settings", screens[3]);
		Assert.Contains("hud Settings", screens[4]);
		Assert.Contains("hud PowerupSelectScreen", screens[5]);
		Assert.Contains("hud PowerupSelectScreen", screens[6]);
		Assert.DoesNotContain("[Exception]", run.errors);
	}

	[Fact]
	public void SavedProgressComesBackInANewProcess() {
		// The save from Travelled is read by a separate process, so this progress can only come
		// from the files.
		StartRun run = StartRun.Run(Travelled(), "wait 5", "screen", Tap, "wait 2", "screen", "quit");
		string[] screens = run.output.Split("scene ");
		// 2h 0m left: the countdown, not "Ready!".
		Assert.Contains("Splash/Present/Text: Next present in 2h 0m", screens[1]);
		Assert.Contains("Main/ButtonRow/Start2/Play [button]", screens[2]);
		Assert.DoesNotContain("Landing/", screens[2]);
		Assert.DoesNotContain("[Exception]", run.errors);
	}

	[Fact]
	public void MainMenuButtonsOpenTheirScreens() {
		// Each screen opened from the Main screen is closed by its Back before the next tap.
		// Start2's Empty slot opens the powerup selection, and Play starts the game.
		StartRun run = StartRun.Run(Travelled(), "wait 5", Tap, "wait 2",
			"tap HUD/MainMenu/Main/SettingsButton", "wait 1", "screen", "tap HUD/Settings/Back",
			"tap HUD/MainMenu/Main/CompassButton", "wait 1", "screen", "tap HUD/Missions/Back",
			"tap HUD/MainMenu/Main/ButtonRow/Start2/Empty", "wait 1", "screen", "tap HUD/PowerupSelectScreen/Back",
			"tap HUD/MainMenu/Main/ButtonRow/Start2/Play", "wait 2", "screen",
			"quit");
		string[] screens = run.output.Split("scene ");
		Assert.Contains("hud Settings", screens[1]);
		Assert.Contains("hud Missions", screens[2]);
		// No missions are assigned before a run starts with missions allowed.
		foreach (string line in new[] { "Rank: Rank 1", "Mission0: Play 3 runs: 0/3", "Mission1: Travel 1000 m in total: 0/1000", "Mission2: Play 5 runs: 0/5" })
			Assert.Contains("HUD/Missions/" + line + "\n", screens[2]);
		Assert.Contains("hud PowerupSelectScreen", screens[3]);
		Assert.Contains("hud Game", screens[4]);
		Assert.DoesNotContain("[Exception]", run.errors);

		// The Garage button loads scene 3 on the vehicle screen and logs an analytics event that
		// names the button.
		run = StartRun.Run(Travelled(), "wait 5", Tap, "wait 2", "tap HUD/MainMenu/Main/ButtonRow/Garage/Play", "wait 3", "screen", "quit");
		Assert.Contains("scene 3", run.output);
		Assert.Contains("CustomizationManager/VehicleScreen/Name: Vehicle ", run.output);
		Assert.Contains("[GoogleAnalyticsV4] event StartMenuButton / Garage", run.errors);
		Assert.DoesNotContain("[Exception]", run.errors);
	}

	[Fact]
	public void DeepLinksRunTheirHandlers() {
		// Some links leave scene 2 on the splash: one of an unknown kind, one with the wrong
		// scheme, and one for a vehicle that doesn't exist. The news link opens an external page,
		// and a valid vehicle link loads scene 3 on Vehicle 5.
		StartRun run = StartRun.Run(StartRun.NewDataFolder(), "wait 5", "link failyrider://bogus/x", "link http://vehicle/vehicle.5",
			"link failyrider://vehicle/vehicle.99", "wait 1", "screen", "link failyrider://facebook/news",
			"link failyrider://vehicle/vehicle.5", "wait 3", "screen", "quit");
		string[] screens = run.output.Split("scene ");
		Assert.StartsWith("2", screens[1]);
		Assert.Contains("Splash/TapIcon/ControllerButton [button]", screens[1]);
		Assert.Contains("[Application] OpenURL https://social.example/studio-page/news", run.errors);
		Assert.StartsWith("3", screens[2]);
		Assert.Contains("CustomizationManager/VehicleScreen/Name: Vehicle 5", screens[2]);
		Assert.DoesNotContain("[Exception]", run.errors);
	}

	[Fact]
	public void MoreGamesGoesBackToSettingsOrWhereItCameFrom() {
		// Opened from Settings, both the Back button and gamepad BACK land on Settings. The two
		// tapped entries open external pages, and the listing shows DI but not FR.
		StartRun run = StartRun.Run(Travelled(), "wait 5", Tap, "wait 2", "tap HUD/MainMenu/Main/SettingsButton", "wait 1",
			"tap HUD/Settings/MoreGames", "wait 1", "screen", "tap HUD/MoreGames/Landscape/Scroll View/Viewport/Content/FB",
			"tap HUD/MoreGames/Landscape/Facebook", "tap HUD/MoreGames/Back", "wait 1", "screen",
			"tap HUD/Settings/MoreGames", "wait 1", "key BACK", "wait 1", "screen", "quit");
		string[] screens = run.output.Split("scene ");
		Assert.Contains("hud MoreGames", screens[1]);
		Assert.Contains("MoreGames/Landscape/Scroll View/Viewport/Content/DI [button]", screens[1]);
		Assert.DoesNotContain("Content/FR", screens[1]);
		Assert.Contains("hud Settings", screens[2]);
		Assert.Contains("hud Settings", screens[3]);
		Assert.Contains("[Application] OpenURL https://apps.example/details?id=example.game3", run.errors);
		Assert.Contains("[Application] OpenURL https://social.example/studio-page", run.errors);
		Assert.DoesNotContain("[Exception]", run.errors);

		// Opened from the menu, Back still goes to Settings but gamepad BACK returns to the menu;
		// a detour through Credits does not change where BACK returns to.
		Host.Boot(Travelled());
		HUDManager hud = HUDManager.instance;
		// Run uses the in-process runner, so its taps and waits step the same engine that the
		// direct HUD calls act on.
		Run("wait 3", Tap, "wait 1");
		hud.GoToScreen(HUDManager.Screen.MoreGames);
		Run("wait 1", "key BACK", "wait 1");
		Assert.Equal(HUDManager.Screen.MainMenu, hud.GetCurrentScreen());
		hud.GoToScreen(HUDManager.Screen.MoreGames);
		Run("wait 1", "tap HUD/MoreGames/Back", "wait 1");
		Assert.Equal(HUDManager.Screen.Settings, hud.GetCurrentScreen());
		Run("tap HUD/Settings/MoreGames", "wait 1");
		hud.GoToScreen(HUDManager.Screen.Credits);
		hud.GoToScreen(HUDManager.Screen.MoreGames);
		Run("wait 1", "key BACK", "wait 1");
		Assert.Equal(HUDManager.Screen.Settings, hud.GetCurrentScreen());
	}

	[Fact]
	public void AChosenPowerupClearsOnceTheRunUsesItUp() {
		string data = StartRun.NewDataFolder();
		// The save is written by hand as PlayerPrefs JSON with an lmg count of 2. The quotes are
		// escaped twice because GameData is a string inside the strings map.
		File.WriteAllText(data + "/PlayerPrefs.json", "{\"strings\":{\"GameData\":\"{\\\"total\\\":500,\\\"lmg\\\":2}\"}}");
		Host.Boot(data);
		// Add opens the powerup list, LMG is chosen and Play starts the run. By game start the
		// count has dropped from 2 to 1, and back on the menu Start2 shows Add again.
		Run("wait 3", Tap, "wait 1", "tap HUD/MainMenu/Main/ButtonRow/Start2/Add", "wait 1", "tap HUD/PowerupSelectScreen/List/LMG",
			"wait 1", "tap HUD/MainMenu/Main/ButtonRow/Start2/Play");
		Host.RunUntil(() => GameManager.gameStarted, 30);
		Assert.Equal(1, GameData.GetTotalLMGCount());
		HUDManager.instance.GoToScreen(HUDManager.Screen.MainMenu);
		string screen = Run("wait 1", "screen");
		Assert.Contains("Start2/Add [button]", screen);
		Assert.DoesNotContain("Special/LMG", screen);
	}

	[Fact]
	public void SevenQuickTapsHatchTheEgg() {
		Host.Boot();
		int hatched = 0;
		// The handler is removed in finally so that the static event doesn't count hatches in
		// later tests.
		Action count = () => hatched++;
		StartScreen.onEasterEggHatched += count;
		try {
			// Slow taps (over 0.25 s apart) and taps beside the trigger never add up.
			for (int i = 0; i < 8; i++)
				Run("touch 540 960", "wait 0.3", "release", "wait 0.3", "touch 10 1900", "release");
			Assert.Equal(0, hatched);
			// Seven touch-and-release pairs on the trigger, with no waits, add up to exactly one
			// hatch.
			for (int i = 0; i < 7; i++)
				Run("touch 540 960", "release");
			Run("wait 1");
			Assert.Equal(1, hatched);
		} finally {
			StartScreen.onEasterEggHatched -= count;
		}
	}

	[Fact]
	public void AnAskedForPackOpensThePackScreen() {
		Host.Boot(Travelled());
		Run("wait 3", Tap, "wait 1");
		// Passing true finds the pack screen while it is inactive. An unknown pack ID leaves it
		// closed, and a known one opens it.
		PackScreen pack = HUDManager.instance.GetComponentInChildren<PackScreen>(true);
		AllPacksScreen.handleOpenPack("no.such.pack");
		Assert.False(pack.gameObject.activeInHierarchy);
		AllPacksScreen.handleOpenPack("pack.christmas3");
		Assert.True(pack.gameObject.activeInHierarchy);
	}

	[Fact]
	public void OnlyAFreshSaveIsNew() {
		// An empty folder loads as a new save with zero distance and no present wait. Once saved
		// and reloaded, it is no longer new. Travelled then loads and saves again, yielding 5 m
		// and a wait near two hours.
		string data = StartRun.NewDataFolder();
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(data);
		GameData.Load();
		Assert.True(GameData.IsNewSaveGame());
		Assert.Equal(TimeSpan.Zero, GameData.TimeToNextPresent());
		Assert.Equal(0f, GameData.GetTravelledDistanceTotal());
		GameData.Save();
		GameData.Load();
		Assert.False(GameData.IsNewSaveGame());
		Travelled();
		GameData.Load();
		Assert.False(GameData.IsNewSaveGame());
		Assert.Equal(5f, GameData.GetTravelledDistanceTotal());
		Assert.InRange(GameData.TimeToNextPresent(), TimeSpan.FromMinutes(119), TimeSpan.FromMinutes(121));
	}

	[Fact]
	public void TranslationFillsPlacesAndKeepsUnknownKeys() {
		// Format fills the keyed text's placeholders in order, and Get returns an unknown key
		// unchanged. Str translates only strings prefixed t9n: and passes any other string
		// through.
		Assert.Equal("Next present in 2h 5m", Translation.Format("gameoverscreen.tillnextpresent", 2, 5));
		Assert.Equal("no.such.key", Translation.Get("no.such.key"));
		Assert.Equal("Christmas", Translation.Str("t9n:season.christmas"));
		Assert.Equal("plain text", Translation.Str("plain text"));
	}
}
