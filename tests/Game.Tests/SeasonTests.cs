/*
 * Checks dated seasons and themes. Load gives a fresh save with theme 0 and no notifications.
 * Season builds a season whose dates are day offsets from today. SeasonsBase.Init takes the
 * seasons and a save callback, and Update then switches them on or off. The first test instead
 * launches a separate run and compares its output against the local date.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SeasonTests
{
	/// <summary>
	/// Evaluated once from the local clock; the first test compares each season-dependent line
	/// against it, so it passes on any date.
	/// </summary>
	static readonly bool christmas = DateTime.Now >= new DateTime(2026, 12, 1) && DateTime.Now < new DateTime(2027, 1, 1);

	[Fact]
	public void ChristmasShowsInTheMenuAndTheGarageDuringItsDates() {
		string data = StartRun.NewDataFolder();
		// Seeds the save before launch; the game data is a JSON string nested in the prefs JSON,
		// hence the doubled escaping.
		System.IO.File.WriteAllText(data + "/PlayerPrefs.json", "{\"strings\":{\"GameData\":\"{\\\"total\\\":500}\"}}");
		string note = "HUD/MainMenu/Main/NotificationArea/Template(Clone)";
		StartRun run = StartRun.Run(data, "wait 5", "tap HUD/MainMenu/Splash/TapIcon/ControllerButton", "wait 2", "screen",
			"tap " + note, "wait 1", "screen", "tap HUD/DynamicDialog/Panel/Buttons/Button1", "tap HUD/MainMenu/Main/ButtonRow/Garage/Play", "wait 3", "screen", "quit");
		Assert.Equal(christmas, run.output.Contains(note + "/Title: Christmas"));
		Assert.Equal(christmas, run.output.Contains("HUD/DynamicDialog/Panel/Body: Christmas Theme is open for the season!"));
		Assert.Equal(christmas, run.output.Contains("CustomizationManager/VehicleScreen/Name: Vehicle 44"));
		Assert.Equal(christmas, run.errors.Contains("[DraranorMessages] notification Christmas_NOTIFICATION: t9n:season.christmas"));
		Assert.DoesNotContain("[Exception]", run.errors);
	}

	/// <summary>A fresh save loaded, no scene, theme 0, no notifications.</summary>
	static void Load() {
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(StartRun.NewDataFolder());
		GameData.Load();
		ThemeInfo.SetTheme(0);
		DraranorMessages.notifications.Clear();
	}

	static string Day(int days) {
		// Day(-1) is yesterday and Day(0) today; the invariant culture keeps "/" as written, since
		// a custom format otherwise uses the culture's date separator.
		return DateTime.Now.Date.AddDays(days).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
	}

	static BrakesSeason Season(string id, int from, int to, bool stomped = false, bool early = false) {
		BrakesSeason s = ScriptableObject.CreateInstance<BrakesSeason>();
		s.identifier = id;
		s.startDate = Day(from);
		s.endDate = Day(to);
		s.stomped = stomped;
		s.earlyStart = early;
		return s;
	}

	[Fact]
	public void SeasonsRunOnlyInsideTheirDatesAndStartOnce() {
		Load();
		// A key named after the ended season, so its removal when that season is found over can be
		// checked.
		PlayerPrefs.SetInt("Season.Over", 1);
		int saves = 0;
		SeasonsObjectBase[] list = { Season("Now", -1, 1), Season("Over", -3, 0), Season("Stomped", -1, 1, true), Season("Early", 2, 5, false, true), Season("Later", 2, 5) };
		SeasonsBase.Init(list, () => saves++);
		SeasonsBase.Update();
		Assert.Equal(new[] { true, false, false, true, false }, Array.ConvertAll(list, s => s.season.active));
		Assert.False(PlayerPrefs.HasKey("Season.Over"));
		// An end date of today counts as over, a stomped season stays off, and an early-start
		// season runs before its start date; the first Update makes three saves, and a second
		// Update or a re-Init with the same list adds none.
		Assert.Equal(3, saves);
		SeasonsBase.Update();
		SeasonsBase.Init(list, () => saves++);
		SeasonsBase.Update();
		Assert.True(SeasonsBase.Get("Now").active);
		Assert.Equal(3, saves);
	}

	[Fact]
	public void ChristmasEquipsItsItemsAndTakesThemOffWhenItEnds() {
		Load();
		// Instantiated so the date edits change a copy and not the loaded asset.
		BrakesSeason xmas = UnityEngine.Object.Instantiate(Resources.Load<BrakesSeason>("Seasons/Christmas"));
		xmas.startDate = Day(-1);
		xmas.endDate = Day(1);
		SeasonsBase.Init(new SeasonsObjectBase[] { xmas }, () => GameData.Save(true));
		SeasonsBase.Update();
		Assert.Equal(6, ThemeInfo.currentIndex);
		Assert.Equal(6, ThemeInfo.GetThemePreference());
		Assert.True(GameData.GetCostumeAvailable(62));
		Assert.Equal(61, GameData.GetCostume(0));
		Assert.Contains("\"vehicle\":44", PlayerPrefs.GetString("GameData"));
		Assert.Contains(DraranorMessages.notifications, n => n.title == "t9n:season.christmas");
		// Moving the end to today ends the season on the next Init and Update, which takes back
		// the theme, costume, vehicle and notification it gave.
		xmas.endDate = Day(0);
		SeasonsBase.Init(new SeasonsObjectBase[] { xmas }, () => GameData.Save(true));
		SeasonsBase.Update();
		Assert.Equal(0, ThemeInfo.currentIndex);
		Assert.Equal(0, GameData.GetCostume(0));
		Assert.Contains("\"vehicle\":0", PlayerPrefs.GetString("GameData"));
		Assert.Empty(DraranorMessages.notifications);
	}

	[Fact]
	public void TheSceneTakesTheCurrentThemesFogLightAndEffects() {
		Host.Boot();
		BrakesThemeInfo theme = (BrakesThemeInfo)ThemeInfoSet.instance.data[3];
		// The override goes onto shared theme data, so the finally removes it again for the tests
		// that follow.
		using (EngineHost.AssetScope())
			theme.fxOverrides = new[] { new FXOverride { type = FXManager.FXType.SnowballBurst, effect = new GameObject("Snow", typeof(ParticleSystem), typeof(ParticleSystemRenderer)) } };
		try {
			ThemeInfo.SetTheme(3);
			GameManager.instance.Restart(true, false, true);
			EngineHost.Run(0.5f);
			Assert.Equal(theme.fogColor, RenderSettings.fogColor);
			Assert.Equal(theme.fogStart, RenderSettings.fogStartDistance);
			Assert.Equal(theme.ambientLight, RenderSettings.ambientLight);
			Assert.StartsWith("Snow", FXManager.instance.CreateFX(FXManager.FXType.SnowballBurst, Vector3.zero, Quaternion.identity).name);
		}
		finally {
			theme.fxOverrides = null;
		}
	}

	[Fact]
	public void ThemesAreUnlockedByVehiclesAndTheMapAndAnUnknownOneIsTheFirst() {
		Load();
		Assert.Equal(new[] { 0 }, BrakesThemeInfo.GetUnlockedThemes());
		GameData.SetVehicleUnlocked(44);
		GameData.SetAppliedDistanceTotal(3000f);
		// An unlocked vehicle and the applied distance total add themes, returned in this order.
		Assert.Equal(new[] { 6, 0, 1, 2 }, BrakesThemeInfo.GetUnlockedThemes());
		ThemeInfo.SetTheme(2);
		Assert.Same(ThemeInfoSet.instance.data[2], ThemeInfo.current);
		// An index with no theme leaves the current index at 0.
		ThemeInfo.SetTheme(7);
		Assert.Equal(0, ThemeInfo.currentIndex);
	}
}
