/*
 * Drives the game two ways: Start launches a separate run with a command script (the menu steps,
 * the test's commands, then quit) and reads its printed output and error text, while Boot, Do and
 * InRun reset static state and run the same commands in this process, advancing frames with
 * EngineHost.Run and Host.RunUntil. Change uses Field to set GameManager's private ad counters
 * before one scene change, then reads the games counter back. Tests in the "Engine" collection run
 * one at a time, never in parallel.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("Engine")]
public class RunTests
{
	/// <summary>
	/// The menu's path from the splash to a run: every Start script begins with these four steps,
	/// InRun runs them in-process, and one test runs only the first three so it stops before the
	/// Play tap.
	/// </summary>
	static readonly string[] play = { "wait 5", "tap HUD/MainMenu/Splash/TapIcon/ControllerButton", "wait 2", "tap HUD/MainMenu/Landing/Play" };

	static StartRun Start(string data, params string[] commands) {
		// Room for both lists plus a trailing quit: with the four play steps and three commands
		// the array holds eight, with quit at index 7.
		string[] all = new string[play.Length + commands.Length + 1];
		play.CopyTo(all, 0);
		commands.CopyTo(all, play.Length);
		all[all.Length - 1] = "quit";
		StartRun run = StartRun.Run(data, all);
		Assert.DoesNotContain("[Exception]", run.errors);
		Assert.DoesNotContain("no active", run.output);
		return run;
	}

	/// <summary>In-process: commands as the start takes them; fails on a button that is not there.</summary>
	static void Do(params string[] commands) {
		StringWriter w = new StringWriter();
		foreach (string c in commands)
			Commands.Run(c, w);
		// A command that succeeds writes nothing, so any reply at all fails the test.
		Assert.Equal("", w.ToString());
	}

	/// <summary>A fresh save in-process, with the game's static run and ad state as at a launch.</summary>
	static void Boot() {
		// These statics outlive a test, so they are cleared before Host.Boot: a leftover
		// quickRestart would skip the next cutscene, and a leftover reviving or delay flag would
		// change the next ad decision.
		Field("delayInterstitial").SetValue(null, false);
		GameManager.reviving = GameManager.muted = StartScreen.quickRestart = false;
		InterstitialAd.CleanUp();
		Host.Boot();
	}

	/// <summary>A fresh save in-process, the menu's Play, and frames until the run has started.</summary>
	static GameManager InRun() {
		Boot();
		Do(play);
		Host.RunUntil(() => GameManager.gameStarted, 10);
		return GameManager.instance;
	}

	/// <summary>The stand-ins' error lines written while the action runs.</summary>
	static string Errors(Action action) {
		TextWriter err = Console.Error;
		StringWriter w = new StringWriter();
		Console.SetError(w);
		// The finally restores the previous writer even if the action throws; the captured text is
		// returned only when the action completes.
		try {
			action();
		} finally {
			Console.SetError(err);
		}
		return w.ToString();
	}

	static FieldInfo Field(string name) {
		// GetField gives null for a name that is not a private static field of GameManager, and
		// the caller's SetValue or GetValue then throws NullReferenceException.
		return typeof(GameManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
	}

	[Fact]
	public void TheGameSceneParksTheSavedCarWithItsGearOnTheIntroRoad() {
		Boot();
		Vehicle car = GameManager.instance.playerVehicle;
		Assert.Same(VehicleInfoSet.instance.data[GameData.GetVehicle()], car.vehicleInfo);
		Assert.Same(car.transform.Find("Body"), car.myDriver.transform.parent);
		Assert.Same(car.transform.Find("Body/Mesh/Body"), car.GetComponentInChildren<ArmorEffectsController>(true).transform.parent);
		Assert.Equal(1, car.transform.Find("Body/Weapons/Launcher_Ref").childCount);
		Assert.Equal(2, car.transform.Find("Body/Weapons/LMG_Ref").GetComponentsInChildren<MachineGun>(true).Length);
		Assert.True(GameManager.introMode && !GameManager.gameStarted);
		// The intro moves the road section toward negative z while the car stays parked one unit
		// ahead of spawnPos.
		Transform road = GameManager.instance.worldRoot.GetComponentInChildren<IntroController>().transform.Find("IntroRoadSection");
		float z = road.localPosition.z;
		EngineHost.Run(0.5f);
		Assert.True(road.localPosition.z < z);
		Assert.Equal(GameManager.instance.spawnPos + Vector3.forward, car.transform.position);
		StringWriter output = new StringWriter();
		// Called directly rather than through Do: with nothing ahead, crash writes a reply instead
		// of crashing.
		Commands.Run("crash", output);
		Assert.Equal("no obstacle ahead", output.ToString().Trim());
		ThemeInfo theme = ThemeInfo.current;
		Assert.Equal(theme.fogColor, RenderSettings.fogColor);
		Assert.Equal(theme.ambientLight, RenderSettings.ambientLight);
		Assert.NotNull(RenderSettings.skybox);
	}

	[Fact]
	public void PlayRunsTheCutsceneThenStartsTheRun() {
		Boot();
		// Stops one tap before Play, so the session stats and the shield's ad duration are set
		// while still on the menu.
		Do(play[0], play[1], play[2]);
		GameData.travelledDistance = 10;
		GameData.ApplySessionStats();
		GameManager gm = GameManager.instance;
		Vehicle car = gm.playerVehicle;
		car.abilityManager.SetAdDuration(Vehicle.Ability.Shield, 10);
		Do(play[3]);
		// One second into the cutscene the run has not started, the car is still and no
		// CameraManager exists; the camera appears with the run.
		EngineHost.Run(1);
		Assert.False(GameManager.gameStarted);
		// The intro's bumps leave the needle at rest.
		Assert.True(car.rBody.velocity.magnitude < 0.1f);
		Assert.Null(CameraManager.instance);
		Host.RunUntil(() => GameManager.gameStarted, 5);
		Assert.Same(car, CameraManager.instance.myVehicle);
		Assert.True(Vector3.Distance(gm.startPos, car.transform.position) < 1);
		Assert.Equal(24f, Vector3.Dot(car.rBody.velocity, car.transform.forward), 2);
		Assert.False(GameManager.introMode);
		Assert.True(car.abilityManager.IsActive(Vehicle.Ability.Shield));
		Assert.Equal(HUDManager.Screen.Game, HUDManager.instance.GetCurrentScreen());
		GameData.Save();
		Assert.Contains("\"assigned\":true", PlayerPrefs.GetString("GameData"));
	}

	[Fact]
	public void AQuickRestartSkipsTheCutscene() {
		GameManager gm = InRun();
		StartScreen.quickRestart = true;
		gm.Restart(true, false, true);
		// The 0.5 bound is far below the time the Play cutscene holds back the start in the test
		// above, so starting in time shows the cutscene was skipped; the restart then clears the
		// flag.
		Host.RunUntil(() => GameManager.instance != gm && GameManager.gameStarted, 0.5f);
		Assert.False(StartScreen.quickRestart);
	}

	static int Distance(string screen) {
		// Reads the number before "m" in a screen dump, so "Distance: 57m" gives 57; with no match
		// the group is empty and int.Parse throws FormatException.
		return int.Parse(Regex.Match(screen, @"Distance: (\d+)m").Groups[1].Value);
	}

	[Fact]
	public void ATouchSteersAndTheDistanceGrows() {
		StartRun run = Start(StartRun.NewDataFolder(), "wait 4", "screen", "touch 100 900", "wait 1", "release", "wait 1", "screen");
		// The text is cut at each "scene 2"; piece 1 holds the first screen dump and piece 2 the
		// one taken after the touch and two more seconds.
		string[] screens = run.output.Split("scene 2");
		Assert.Contains("hud Game", screens[2]);
		Assert.True(Distance(screens[2]) > Distance(screens[1]) + 40);
	}

	[Fact]
	public void SteeringFollowsTheTouchedHalfTheDpadAndTheScreenSize() {
		Vehicle car = InRun().playerVehicle;
		EngineHost.SetTouch(new Vector2(100, 900));
		EngineHost.Run(0.25f);
		Assert.True(InputManager.steeringInputValue < -0.4f);
		Assert.True(car.transform.forward.x < -0.01f);
		// Let go, the value eases back at a quarter of full lock a second.
		EngineHost.ReleaseTouch();
		EngineHost.Run(0.25f);
		float eased = InputManager.steeringInputValue;
		Assert.True(eased < -0.4f);
		EngineHost.Run(0.4f);
		// At a quarter of full lock per second, 0.4 seconds moves the value 0.1 back toward zero,
		// checked within 0.09 to 0.11.
		Assert.InRange(InputManager.steeringInputValue, eased + 0.09f, eased + 0.11f);
		EngineHost.SetTouch(new Vector2(800, 900));
		EngineHost.Run(1);
		Assert.Equal(1f, InputManager.steeringInputValue);
		// At 2000 wide the middle is x 1000, so the same touch at 800 now lies in the left half
		// and steering flips to -1.
		Screen.SetResolution(2000, 1000, true);
		EngineHost.Run(1.1f);
		Assert.Equal(-1f, InputManager.steeringInputValue);
		Assert.Equal(ScreenOrientation.LandscapeLeft, GameManager.instance.orientation);
		EngineHost.ReleaseTouch();
		Do("axis D_PAD_X 1", "wait 0.1");
		Assert.Equal(1f, InputManager.steeringInputValue);
		Do("axis D_PAD_X 0", "axis L_JOYSTICK_X -0.5", "wait 0.1");
		// A joystick held half-way left gives -0.25 rather than -0.5, while the d-pad gave full
		// lock.
		Assert.Equal(-0.25f, InputManager.steeringInputValue);
	}

	[Fact]
	public void ASteeredCarCrashesThenShowsCrashedThenThePresentWhenOneIsDue() {
		StartRun run = Start(StartRun.NewDataFolder(), "wait 5", "touch 900 500", "wait 2", "release", "wait 1", "crash", "wait 1", "screen", "wait 2", "screen");
		Assert.Contains("CustomEvent VehicleCrash {section=Section(Clone)", run.errors);
		string[] screens = run.output.Split("scene 2");
		Assert.Contains("hud Crashed", screens[1]);
		Assert.True(Distance(screens[1]) > 20);
		// A fresh save has no present collected, so the present screen follows Crashed; the next
		// test marks one collected and gets GameOver instead.
		Assert.Contains("hud Present", screens[2]);
	}

	[Fact]
	public void ACrashGoesToGameOverWithoutAPresentAndAShieldSmashesInstead() {
		Vehicle car = InRun().playerVehicle;
		GameData.SetPresentCollected();
		car.abilityManager.SetAdDuration(Vehicle.Ability.Shield, 1);
		car.abilityManager.SetupAbilities();
		// With the shield set up for one second, the first crash leaves the car intact; a second
		// later the shield has ended and the same command crashes it.
		Do("crash");
		Assert.False(car.crashed);
		EngineHost.Run(1);
		Do("crash");
		Assert.True(car.crashed);
		Assert.Equal(HUDManager.Screen.Crashed, HUDManager.instance.GetCurrentScreen());
		Host.RunUntil(() => HUDManager.instance.GetCurrentScreen() == HUDManager.Screen.GameOver, 3);
	}

	[Fact]
	public void PauseScreenButtonsDoTheirJobs() {
		string data = StartRun.NewDataFolder();
		StartRun run = Start(data, "wait 4", "background", "screen", "tap HUD/Pause/Camera", "tap HUD/Pause/Sound",
			"tap HUD/Pause/Resume", "screen", "foreground", "tap HUD/Game/Pause", "screen", "tap HUD/Pause/Restart", "wait 2", "screen");
		string[] screens = run.output.Split("scene 2");
		Assert.Contains("hud Pause", screens[1]);
		Assert.Contains("hud Game", screens[2]);
		Assert.Contains("hud Pause", screens[3]);
		Assert.Contains("hud MainMenu", screens[4]);
		Assert.Contains("[BannerAd] ShowBanner", run.errors);
		Assert.Contains("CustomEvent GameQuit", run.errors);
		string prefs = File.ReadAllText(Directory.GetFiles(data)[0]);
		Assert.Contains("\"CockpitView\": 1", prefs);
		Assert.Contains("\"Sound\": 0", prefs);
	}

	[Fact]
	public void PauseTogglesAndMuteKeepsThePause() {
		Boot();
		// Before a run has started, pausing the application does not pause the game.
		EngineHost.SetApplicationPaused(true);
		Assert.False(GameManager.instance.paused);
		GameManager gm = InRun();
		gm.Pause();
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(HUDManager.Screen.Pause, HUDManager.instance.GetCurrentScreen());
		EngineHost.Step();
		Do("tap HUD/Pause/Camera");
		Assert.Equal(GameObject.FindObjectOfType<PauseScreen>().cameraPerspectiveBikes[0], GameObject.Find("HUD/Pause/Camera/Image").GetComponent<UnityEngine.UI.Image>().sprite);
		Assert.Equal(gm.playerVehicle.transform.Find("Body/CockpitCameraPosition").position, CameraManager.instance.transform.position);
		GameManager.MuteGame();
		// Muting and unmuting during a pause keep the time scale at zero; Pause is a toggle, so
		// the second call resumes the run.
		GameManager.UnmuteGame();
		Assert.Equal(0f, Time.timeScale);
		gm.Pause();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(HUDManager.Screen.Game, HUDManager.instance.GetCurrentScreen());
		GameManager.MuteGame();
		Assert.True(Time.timeScale == 0f && AudioListener.volume == 0f && Application.targetFrameRate == 10);
		GameManager.UnmuteGame();
		Assert.True(Time.timeScale == 1f && AudioListener.volume == 1f && Application.targetFrameRate == 60);
		StoreManager.ApproveNextPayment();
		StoreManager.RequestProductPayment("rider.removeads");
		EngineHost.Step();
		Assert.DoesNotContain("[BannerAd]", Errors(() => {
			gm.Pause();
			gm.Pause();
		}));
	}

	[Fact]
	public void PhotoModeHoldsTheRunWithTheOrbitCameraOnTheCarEachTime() {
		GameManager gm = InRun();
		Transform rig = ScreenShotCameraController.camXForm.parent.parent;
		for (int i = 0; i < 2; i++) {
			EngineHost.Run(1);
			Do("tap HUD/Game/Screenshot");
			float distance = GameData.travelledDistance;
			EngineHost.Run(1);
			Assert.True(rig.gameObject.activeSelf);
			Assert.Equal(gm.playerVehicle.camTarget.position, rig.position);
			// While photo mode is open the distance holds still, and it grows again within 0.1
			// seconds of Back; the loop checks this holds on a second entry too.
			Assert.Equal(distance, GameData.travelledDistance);
			Do("tap HUD/Screenshot/Back");
			EngineHost.Run(0.1f);
			Assert.True(GameData.travelledDistance > distance);
		}
	}

	[Fact]
	public void SceneChangesFadeResetTheRunAndLoadTheirScene() {
		string errors = Errors(SceneChanges);
		Assert.DoesNotContain("[Exception]", errors);
	}

	static void SceneChanges() {
		GameManager gm = InRun();
		EngineHost.Run(1);
		gm.LoadVehicleSelectionScene();
		Assert.Equal(0f, GameData.travelledDistance);
		Assert.Equal(CustomizationManager.State.Vehicles, CustomizationManager.openTo);
		// The build index is still 2 right after the call: the load waits for a fade, which
		// RunUntil lets finish within a second.
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 3, 1);
		SceneManager.LoadScene(2);
		EngineHost.Step();
		GameManager.instance.LoadShop(ShopManager.State.Costume);
		Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 4, 1);
		Assert.Equal(ShopManager.State.Costume, ShopManager.state);
		SceneManager.LoadScene(2);
		EngineHost.Step();
		GameData.SetVehicle(1);
		EngineHost.Quit();
		Assert.Contains("\\u0022vehicle\\u0022:1,", File.ReadAllText(Directory.GetFiles(Application.persistentDataPath)[0]));
	}

	/// <summary>One scene change with the ad counters set; gives the games counter after it (0: an ad was shown).</summary>
	static int Change(int games, double seconds, bool ad = true, bool noAd = false) {
		Field("gamesSinceAd").SetValue(null, games);
		Field("timeSinceAd").SetValue(null, TimeSpan.FromSeconds(seconds));
		Field("lastAdTime").SetValue(null, DateTime.UtcNow);
		InterstitialAd.SetAdAvailable(ad);
		GameManager gm = GameManager.instance;
		gm.GoToScene(2, noAd, false, true);
		Host.RunUntil(() => GameManager.instance != gm, 1);
		return (int)Field("gamesSinceAd").GetValue(null);
	}

	[Fact]
	public void AnInterstitialIsDueByGamesOrSecondsPastTheMinimums() {
		Boot();
		Field("firstTimePlayerAds").SetValue(null, true);
		Field("firstAd").SetValue(null, true);
		// 3 games gives no ad and counts to 4; 4 games with no ad available counts to 5; 4 games
		// with one available shows it.
		Assert.Equal(4, Change(3, 100));
		Assert.Equal(5, Change(4, 100, false));
		Assert.Equal(0, Change(4, 100));
		Field("firstTimePlayerAds").SetValue(null, true);
		// With firstTimePlayerAds set again, one game after 300 seconds shows an ad, one after 100
		// does not, and two after 100 do.
		Assert.Equal(0, Change(1, 300));
		Assert.Equal(2, Change(1, 100));
		Assert.Equal(0, Change(2, 100));
		// Neither side alone is enough here: 0 games after 500 seconds and 9 games after 59.9
		// seconds both show none.
		Assert.Equal(1, Change(0, 500));
		Assert.Equal(10, Change(9, 59.9));
		Field("firstAd").SetValue(null, true);
		Assert.Equal(0, Change(1, 61));
		RemoteSettings.SetForTest("minimumGames", 5);
		Assert.Equal(5, Change(4, 500));
		RemoteSettings.SetForTest("minimumGames", null);
	}

	[Fact]
	public void NoInterstitialForNoAdScenesDelaysRevivesOrPayers() {
		Boot();
		Field("firstAd").SetValue(null, true);
		Field("firstTimePlayerAds").SetValue(null, false);
		// A no-ad scene or disabled interstitials leave the counter at 4 instead of counting the
		// change.
		Assert.Equal(4, Change(4, 100, true, true));
		RemoteSettings.SetForTest("interstitials", false);
		Assert.Equal(4, Change(4, 100));
		RemoteSettings.SetForTest("interstitials", null);
		GameManager.DelayInterstitialAd();
		// A delay holds back one ad only: the next change counts to 5 and the one after shows the
		// ad; a revive or the ad-removal purchase also counts the change without an ad.
		Assert.Equal(5, Change(4, 100));
		Assert.Equal(0, Change(4, 100));
		GameManager.reviving = true;
		Assert.Equal(5, Change(4, 100));
		GameManager.reviving = false;
		StoreManager.ApproveNextPayment();
		StoreManager.RequestProductPayment("rider.removeads");
		EngineHost.Step();
		Assert.Equal(5, Change(4, 100));
	}
}
