/*
 * Drives the world map in two ways: separate runs of the start's typed commands, whose printed
 * screens are checked, and direct calls in this process on a Host boot. Save writes a data folder
 * with a travelled total and an applied part. Run replays commands on that folder and fails on any
 * logged exception. Shots cuts the output into one text per scene-2 screen. In-process tests set
 * distances through ShowMap and reopen the map with WorldMap.OpenMap. The Engine collection makes
 * them run one at a time over the shared static engine and game state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class MapTests
{
	/// <summary>
	/// A screen line reads as a path, a colon and the shown text, or as a path followed by
	/// [button]. These roots are joined onto location and option names to build those paths.
	/// </summary>
	const string Content = "WorldMap/Canvas/Area/Viewport/Content/";
	const string Popup = "WorldMap/Canvas/MilestonePopup/Panel/Options/";
	/// <summary>
	/// Menu gets past the splash: it waits out the boot, taps the splash's controller button and
	/// waits for the main menu. OpenMap then adds the map button and a wait for the map to open.
	/// </summary>
	static readonly string[] Menu = { "wait 5", "tap HUD/MainMenu/Splash/TapIcon/ControllerButton", "wait 2" };
	static readonly string[] OpenMap = Menu.Concat(new[] { "tap HUD/MainMenu/Main/MapButton", "wait 5" }).ToArray();

	/// <summary>A save with this travelled total, of which applied is already shown on the map; no present due.</summary>
	static string Save(float total, float applied) {
		// The state is set on a fresh in-process boot and saved to that folder's PlayerPrefs. The
		// returned path lets a separate run start from this save.
		Host.Boot();
		GameData.SetPresentCollected();
		// Travelled minus applied is what the map still has to animate on its next open. For
		// example, Save(2100, 1900) leaves 200 m, while Save(1200, 1200) leaves none.
		GameData.AddDistanceFromAds(total);
		GameData.SetAppliedDistanceTotal(applied);
		GameData.Save();
		return Application.persistentDataPath;
	}

	static StartRun Run(string data, params string[] commands) {
		// quit is appended so that each separate run ends after the given commands.
		StartRun run = StartRun.Run(data, commands.Append("quit").ToArray());
		Assert.DoesNotContain("[Exception]", run.errors);
		return run;
	}

	/// <summary>
	/// Each screen taken in scene 2 begins with "scene 2". Skipping the text before the first one
	/// makes shots[0] the first such screen.
	/// </summary>
	static string[] Shots(StartRun run) { return run.output.Split("scene 2\n").Skip(1).ToArray(); }

	/// <summary>
	/// Escaping makes parts such as "Item(Clone) [button]" match literally rather than as a regex.
	/// </summary>
	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

	static string SavedGame(string data) {
		// The save is a JSON string stored under strings.GameData in PlayerPrefs.json. This
		// returns that inner string so tests can check substrings of it.
		var prefs = System.Text.Json.JsonDocument.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
		return prefs.RootElement.GetProperty("strings").GetProperty("GameData").GetString();
	}

	[Fact]
	public void TheMenuOpensTheMapAtTheSavedDistanceAndBackClosesIt() {
		// With 1200 m applied, Location0 and Location1 show collected counts. Location2, which
		// unlocks at 3000 m, shows 3000 - 1200 = 1800 m to go, and Location3 prints no label at
		// all.
		string[] shots = Shots(Run(Save(1200, 1200), OpenMap.Concat(new[] { "screen", "tap WorldMap/Canvas/Back", "wait 1", "screen" }).ToArray()));
		Assert.Contains(Content + "Location0/Icon/Completion: 3/17", shots[0]);
		Assert.Contains(Content + "Location1/Icon/Completion: 2/17", shots[0]);
		Assert.Contains(Content + "Location2/Icon/Completion: 1800 m to go", shots[0]);
		Assert.DoesNotContain("Location3/Icon/Completion", shots[0]);
		// The first milestone marker printed is the Shields clone, and it is unlocked. After Back,
		// shots[1] is the main menu, with nothing from the map left in it.
		Assert.Equal("Shields", Regex.Match(shots[0], @"Milestones/(\w+)\(Clone\)/Type").Groups[1].Value);
		Assert.DoesNotContain("Shields(Clone)/Locked", shots[0]);
		Assert.Contains("Milestones/LMG(Clone)/Locked: Locked", shots[0]);
		Assert.Contains("WorldMap/Canvas/Back [button]", shots[0]);
		Assert.StartsWith("hud MainMenu", shots[1]);
		Assert.DoesNotContain("WorldMap/", shots[1]);
	}

	[Fact]
	public void ARunPastALocationAnimatesItsUnlockAndTheNextOpenShowsIt() {
		// The save starts 300 m short of Location1's 1000 m. The test relies on one 20 s run plus
		// a crash carrying the total past it.
		string data = Save(700, 700);
		// The game-over Map banner opens the map on a milestone popup with no Back button. Done
		// leads to the unlock popup, and Close plus two more Done taps leave the map with Continue
		// and no popup.
		string[] shots = Shots(Run(data, Menu.Concat(new[] {
			"tap HUD/MainMenu/Main/ButtonRow/Start2/Play", "wait 20", "crash", "wait 5",
			"tap HUD/GameOver/Banners/Map", "wait 5", "screen", "tap " + Popup + "Done", "wait 3", "screen",
			"tap WorldMap/Canvas/UnlockPopup/Panel/Close", "wait 1", "tap " + Popup + "Done", "wait 1", "tap " + Popup + "Done", "wait 3", "screen" }).ToArray()));
		Assert.Contains("MilestonePopup/Panel/Photo/Name: 75 coins", shots[0]);
		Assert.DoesNotContain("WorldMap/Canvas/Back", shots[0]);
		Assert.Contains("UnlockPopup/Panel/Card/Name/Value: Location 2", shots[1]);
		Assert.DoesNotContain("MilestonePopup", shots[1]);
		Assert.Matches(@"Location2/Icon/Completion: \d+ m to go", shots[2]);
		Assert.Contains("WorldMap/Canvas/Continue [button]", shots[2]);
		Assert.DoesNotMatch(@"WorldMap/Canvas/\w+Popup", shots[2]);

		// A second run on the same folder loads the saved applied distance. The map therefore
		// opens with Location1 already unlocked and no popups to replay.
		string again = Shots(Run(data, OpenMap.Append("screen").ToArray()))[0];
		Assert.Contains(Content + "Location1/Icon/Completion: 2/17", again);
		Assert.Contains("WorldMap/Canvas/Back [button]", again);
		Assert.DoesNotMatch(@"WorldMap/Canvas/\w+Popup", again);
	}

	[Fact]
	public void ALocationPopupListsItsItemsOpensTheShopAndPlaysInItsTheme() {
		string data = Save(1200, 1200);
		// Tapping Location1's icon opens its panel, which is titled Location 2.
		string[] location = OpenMap.Concat(new[] { "tap " + Content + "Location1/Icon", "wait 3" }).ToArray();
		string[] shots = Shots(Run(data, location.Concat(new[] { "screen", "tap WorldMap/Canvas/Menu/Panel/Tabs/Costumes", "wait 1", "screen",
			"tap WorldMap/Canvas/Menu/Panel/Items/Item(Clone)", "wait 2", "screen", "tap HUD/ShopPanel/Back", "wait 2", "screen" }).ToArray()));
		Assert.Contains("Menu/Panel/Name/Value: Location 2", shots[0]);
		// The default tab lists 7 items and the Costumes tab lists 10. An item opens the shop on
		// Costume 10, and the shop's Back returns to the same location panel.
		Assert.Equal(7, Count(shots[0], "Items/Item(Clone) [button]"));
		Assert.Equal(10, Count(shots[1], "Items/Item(Clone) [button]"));
		Assert.Contains("Menu/Panel/Options/Play [button]", shots[1]);
		Assert.StartsWith("hud ShopPanel", shots[2]);
		Assert.Contains("HUD/ShopPanel/CostumeShop/Name: Costume 10", shots[2]);
		Assert.Contains("Menu/Panel/Name/Value: Location 2", shots[3]);

		// Play from the panel starts a run. The ThemeUsed line shows theme.1, which matches
		// Location1's index.
		StartRun run = Run(data, location.Concat(new[] { "tap WorldMap/Canvas/Menu/Panel/Options/Play", "wait 8", "screen", "crash", "wait 2" }).ToArray());
		Assert.StartsWith("hud Game", Shots(run)[0]);
		Assert.Contains("ThemeUsed {theme=theme.1,", run.errors);
	}

	[Fact]
	public void AMilestonePopupEquipsItsReward() {
		// The only milestone between 1900 and 2100 is the one at 2000 m, so it pops up when the
		// map opens.
		string data = Save(2100, 1900);
		// Equip and Done are tapped after the screen is taken, so that screen still shows the
		// popup. The saved JSON afterwards carries driver 0 and a costume list that starts with
		// 14.
		StartRun run = Run(data, OpenMap.Concat(new[] { "screen", "tap " + Popup + "Equip", "tap " + Popup + "Done", "wait 3" }).ToArray());
		string shot = Shots(run)[0];
		Assert.Contains("CompletedMapMilestone / costume.14 /", run.errors);
		Assert.Contains("MilestonePopup/Panel/Photo/Name: Costume 14", shot);
		Assert.Contains(Popup + "Equip [button]", shot);
		Assert.Contains("\"driver\":0,", SavedGame(data));
		Assert.Contains("\"costume\":[14,", SavedGame(data));
	}

	/// <summary>
	/// Label finds a location's completion text on the live map. Locked treats the icon image as
	/// locked when its red channel is below full.
	/// </summary>
	static Text Label(string location) { return GameManager.instance.worldMap.transform.Find("Canvas/Area/Viewport/Content/" + location + "/Icon/Completion").GetComponent<Text>(); }

	static bool Locked(string location) { return Label(location).transform.parent.GetComponent<Image>().color.r < 1; }

	/// <summary>
	/// ShowMap closes the map and adds the difference between the given distance and the current
	/// total, so the total equals the distance. It then marks that distance applied and reopens the
	/// map with nothing left to animate.
	/// </summary>
	static void ShowMap(float distance) {
		GameManager.instance.worldMap.gameObject.SetActive(false);
		GameData.AddDistanceFromAds(distance - GameData.GetTravelledDistanceTotal());
		GameData.SetAppliedDistanceTotal(distance);
		GameManager.instance.worldMap.OpenMap();
	}

	[Fact]
	public void LocationsUnlockUpToTheRoadHoldingTheAppliedDistance() {
		Host.Boot();
		ShowMap(0);
		// With 0 m applied, the map is open and the main canvas is hidden by a zero alpha.
		Assert.True(WorldMap.open && GameManager.instance.mainCanvas.GetComponent<CanvasGroup>().alpha == 0);
		Assert.False(Locked("Location0"));
		Assert.True(Locked("Location1"));
		// Location1 unlocks at 1000 m and Location2 at 3000 m. At 1000 m applied, Location2
		// therefore reads 3000 - 1000 = 2000 m to go.
		Assert.Equal("1000 m to go", Label("Location1").text);
		ShowMap(1000);
		Assert.False(Locked("Location1"));
		Assert.True(Locked("Location2"));
		Assert.Equal("2/17", Label("Location1").text);
		Assert.Equal("2000 m to go", Label("Location2").text);
		// By 15000 m Location5 is unlocked and the line's end cap is hidden.
		ShowMap(15000);
		Assert.False(Locked("Location5"));
		Assert.False(GameManager.instance.worldMap.transform.Find("Canvas/Area/Viewport/Content/LineEndCap").gameObject.activeSelf);

		// A tapped location ends centred in the view.
		Commands.Run("tap " + Content + "Location3/Icon", TextWriter.Null);
		// The tap goes through the same command runner as the separate runs. The view's centre in
		// world space must then equal the location root, which is the icon's parent.
		RectTransform view = (RectTransform)GameManager.instance.worldMap.transform.Find("Canvas/Area/Viewport");
		Assert.Equal(view.TransformPoint(view.rect.center), Label("Location3").transform.parent.parent.position);

		// Opened at a location, as the shop's Back does, its Play plays there.
		GameManager.instance.worldMap.gameObject.SetActive(false);
		// OpenMap with an index opens that location's panel directly, and Play sets the current
		// theme to the same index.
		GameManager.instance.worldMap.OpenMap(2);
		GameManager.instance.worldMap.transform.Find("Canvas/Menu/Panel/Options/Play").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(2, ThemeInfo.currentIndex);
	}

	[Fact]
	public void ReachingTheLastLocationLeavesOnlyItSelected() {
		Host.Boot();
		// Plate loads cut off by an earlier test's engine reset would hold the update back.
		UIMapLocation.imagesLoading = 0;
		// Applied 14900 with 15100 travelled crosses 15000 m, where Location5 is unlocked. Theme 4
		// is current before the map opens.
		ThemeInfo.SetTheme(4);
		GameData.AddDistanceFromAds(15100);
		GameData.SetAppliedDistanceTotal(14900);
		GameManager.instance.worldMap.OpenMap();
		// Ten rounds of Done, Close and a wait clear however many popups come up. A tap on a
		// button that is absent only prints a message, which goes to the null writer.
		for (int i = 0; i < 10; i++)
			foreach (string command in new[] { "tap " + Popup + "Done", "tap WorldMap/Canvas/UnlockPopup/Panel/Close", "wait 1" })
				Commands.Run(command, TextWriter.Null);
		Transform content = GameManager.instance.worldMap.transform.Find("Canvas/Area/Viewport/Content");
		// Of all location roots, only Location5's icon may still be playing its scale tween.
		Assert.Equal(new[] { "Location5" }, content.Cast<Transform>().Where(t => t.name.StartsWith("Location") && t.Find("Icon").GetComponent<TweenScale>().isPlaying).Select(t => t.name));
	}

	[Fact]
	public void TheNextMilestoneIsTheFirstBeyondTheAppliedDistance() {
		Host.Boot();
		MapMilestoneInfoSet set = MapMilestoneInfoSet.instance;
		// GetNextMilestone returns the first milestone strictly beyond its argument: 0 gives 250,
		// and 250 gives 500 rather than 250. Nothing lies beyond 13000.
		Assert.Equal(250, set.GetNextMilestone(0).unlockDistance);
		Assert.Equal(500, set.GetNextMilestone(250).unlockDistance);
		Assert.Null(set.GetNextMilestone(13000));
		Assert.Equal(new[] { 1500f, 2000f, 2500f }, set.GetMilestonesInRange(1000, 3000).Select(m => m.unlockDistance));

		ShowMap(1200);
		// Only active clones under Milestones are counted. At 1200 m, the first three markers are
		// unlocked and the fourth is locked.
		Transform[] markers = GameManager.instance.worldMap.transform.Find("Canvas/Area/Viewport/Content/Milestones").Cast<Transform>()
			.Where(m => m.name.EndsWith("(Clone)") && m.gameObject.activeSelf).ToArray();
		Assert.Equal("Shields(Clone)", markers[0].name);
		Assert.Equal(new[] { false, false, false, true }, markers.Take(4).Select(m => m.Find("Locked").gameObject.activeSelf));
	}
}
