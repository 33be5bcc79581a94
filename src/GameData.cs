/*
 * Keeps the whole save in one SaveData object that Load reads from a single PlayerPrefs JSON
 * string, or builds fresh, and Save writes back, next to static counters for the run in progress.
 * Load also subscribes once to store transactions and run starts, and a completed purchase grants
 * its contents and saves at once. At the end of a run ApplySessionStats folds distance and coins
 * into the save, and distance that crosses map milestone and location thresholds unlocks their
 * rewards. Revive and OnRunStarted keep a revived run from adding its earlier distance twice. Most
 * other members read or change one SaveData field and wait for a later Save to persist it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The save: one JSON blob in PlayerPrefs, plus the values of the run in progress.
/// </summary>
public static class GameData {

	const string KEY = "GameData";
	const int TRIAL_RUNS = 3;
	static readonly TimeSpan PRESENT_INTERVAL = TimeSpan.FromHours(6);
	/// <summary>
	/// Product suffixes of the fb.distance packs in tier order; Grant turns suffix n into its index
	/// plus one, so fb.distance.3 gives index 2 + 1 = tier 3 of flyerMileTiers.
	/// </summary>
	static readonly int[] DISTANCE_PRODUCTS = { 1, 2, 3, 6, 7 };

	[Serializable]
	class SaveData {
		/// <summary>Unix seconds.</summary>
		public long created, lastPresent;
		public float total, best, applied;
		/// <summary>
		/// trialVehicle -1 means no trial was ever started; once IsTrialComplete has reported the
		/// end, trialRuns is -1.
		/// </summary>
		public int coins, vehicle, driver, presents, armor, shield, lmg, rockets, trialVehicle = -1, trialRuns, trialPrev;
		public bool purchased, noAds;
		/// <summary>
		/// Selected costume per driver, indexed by driver 0 or 1, so any other driver value is out
		/// of range.
		/// </summary>
		public int[] costume = { 0, 1 };
		/// <summary>
		/// vehicleSets and costumeSets hold indices of map locations found fully owned, so
		/// ProcessSetsUnlocked reports each location only once.
		/// </summary>
		public List<int> vehicles = new List<int>(), costumes = new List<int>(), vehicleSets = new List<int>(), costumeSets = new List<int>();
		public MissionsSystem.State missions = new MissionsSystem.State();
	}

	/// <summary>
	/// Public counters of the run in progress; they are not in SaveData, so Save never writes them.
	/// </summary>
	public static float travelledDistance, thrownDistance;
	public static int coinsCollected;
	public static event Action gameLoaded;

	static SaveData data = new SaveData();
	/// <summary>
	/// loaded gates Save, subscribed keeps a repeated Load from adding the handlers twice, and
	/// applied makes ApplySessionStats run once per run.
	/// </summary>
	static bool loaded, newSave, subscribed, applied;
	/// <summary>
	/// Distance the current run resumed from after Revive; 0 when the run was not revived.
	/// </summary>
	static float revivedFrom;

	public static void Load() {
		string json = PlayerPrefs.GetString(KEY, string.Empty);
		newSave = string.IsNullOrEmpty(json);
		if (newSave) {
			data = new SaveData { created = Now() };
			// If no costume has driver 1, FindIndex gives -1 and that is stored as the second
			// driver's costume.
			data.costume[1] = Array.FindIndex(CostumeInfoSet.instance.data, c => c.driver == 1);
			data.vehicles.Add(0);
			// Vehicle 0 and both starting costumes are owned from the start.
			data.costumes.AddRange(data.costume);
		}
		else
			data = JsonUtility.FromJson<SaveData>(json);
		// MissionsSystem keeps the mission state while the game runs; Save takes it back through
		// Write.
		MissionsSystem.Read(data.missions);
		applied = false;
		if (!subscribed) {
			StoreManager.TransactionUpdateEvent += OnTransactionUpdate;
			GameManager.onGameStarted += OnRunStarted;
			subscribed = true;
		}
		loaded = true;
		// Listeners run after loaded is set, so a Save they make is not skipped.
		if (gameLoaded != null)
			gameLoaded();
	}

	public static bool IsLoaded() { return loaded; }
	public static bool IsNewSaveGame() { return newSave; }
	public static DateTime GetCreationDate() { return DateTimeOffset.FromUnixTimeSeconds(data.created).UtcDateTime; }

	static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

	/// <summary>Does nothing before Load, so defaults never overwrite a save.</summary>
	public static void Save(bool immediate = false) {
		if (!loaded)
			return;
		// Mission progress lives in MissionsSystem between saves, so it is copied into data before
		// serialising.
		data.missions = MissionsSystem.Write();
		PlayerPrefs.SetString(KEY, JsonUtility.ToJson(data));
		PlayerPrefs.Save();
	}

	// Distances

	public static float GetTravelledDistanceTotal() { return data.total; }
	public static float GetTravelledDistanceMax() { return data.best; }
	public static float GetAppliedDistanceTotal() { return data.applied; }
	public static void SetAppliedDistanceTotal(float distance) { data.applied = distance; }
	public static void AddDistanceFromAds(float distance) { AddDistance(distance); }

	/// <summary>Grants the map milestones and location rewards passed on the way.</summary>
	static void AddDistance(float distance) {
		// A threshold counts when from < unlockDistance <= new total, so each is crossed once:
		// with total 900 and 200 added, a milestone at 1000 is granted while one at 900 was
		// already passed.
		float from = data.total;
		data.total += distance;
		foreach (MapMilestone m in MapMilestoneInfoSet.instance.data)
			if (m.unlockDistance > from && m.unlockDistance <= data.total)
				GrantMilestone(m);
		foreach (ThemeMapDatabase.MapLocation l in ThemeMapDatabase.instance.content)
			if (l.unlockDistance > from && l.unlockDistance <= data.total) {
				// A reached location unlocks only its first vehicle and first costume.
				SetVehicleUnlocked(l.vehicles[0]);
				SetCostumeUnlocked(l.costumes[0]);
			}
	}

	static void GrantMilestone(MapMilestone m) {
		int n;
		// Costume and Vehicle milestones hold a name rather than a number, so the parse leaves n
		// at 0, which those cases do not use.
		int.TryParse(m.value, out n);
		switch (m.type) {
			case MapMilestone.Type.Coins: data.coins += n; break;
			case MapMilestone.Type.Costume: SetCostumeUnlocked(CostumeInfoSet.instance.GetData(m.value).index); break;
			case MapMilestone.Type.Vehicle: SetVehicleUnlocked(VehicleInfoSet.instance.GetData(m.value).index); break;
			case MapMilestone.Type.Armor: data.armor += n; break;
			case MapMilestone.Type.Shields: data.shield += n; break;
			case MapMilestone.Type.LMG: data.lmg += n; break;
			case MapMilestone.Type.Rockets: data.rockets += n; break;
		}
	}

	/// <summary>Once a run: the after-run screen shown again adds nothing.</summary>
	public static void ApplySessionStats() {
		if (applied)
			return;
		applied = true;
		// Only the stretch beyond the revive point is added: revived at 500 and ending at 800 adds
		// 300, while best still compares the full 800.
		AddDistance(travelledDistance - revivedFrom);
		revivedFrom = 0;
		data.best = Mathf.Max(data.best, travelledDistance);
		data.coins += coinsCollected;
		BrakesMissions.AddStat("runs");
		MissionsSystem.AddStat("distance", (long)travelledDistance);
		// Counts the trial down once per run; when its last run ends with the trial vehicle still
		// selected and not owned, the vehicle chosen before the trial comes back. A trialRuns of 0
		// or -1 skips the countdown.
		if (data.trialRuns > 0 && --data.trialRuns == 0 && data.vehicle == data.trialVehicle && !GetVehicleAvailable(data.trialVehicle))
			data.vehicle = data.trialPrev;
	}

	/// <summary>Once applied, the run's distance stays for the after-run screens until the next run starts.</summary>
	public static void ResetSessionStats() {
		if (!applied)
			travelledDistance = 0;
		thrownDistance = 0;
		coinsCollected = 0;
	}

	static void OnRunStarted() {
		// A revived run keeps the distance Revive set and goes on from there.
		if (revivedFrom == 0)
			travelledDistance = 0;
		// Lets ApplySessionStats add this run when it ends.
		applied = false;
	}

	/// <summary>The next run goes on from this distance; only the part beyond it is added to the total.</summary>
	public static void Revive(float distance) {
		travelledDistance = revivedFrom = distance;
		thrownDistance = 0;
		coinsCollected = 0;
	}

	// Coins

	public static int GetTotalCoinCount() { return data.coins; }
	public static void AddPresentCoins(int coins) { data.coins += coins; }
	public static void AddCoinsByAd(int coins) { AddPresentCoins(coins); }
	/// <summary>
	/// Revive spending stops the balance at 0, while SpendCoinsOnPrize subtracts with no floor.
	/// </summary>
	public static void SpendCoinsOnRevive(int coins) { data.coins = Mathf.Max(0, data.coins - coins); }
	public static void SpendCoinsOnPrize(int coins) { data.coins -= coins; }

	// Presents

	/// <summary>Zero when a present is due: always for a new save.</summary>
	public static TimeSpan TimeToNextPresent() {
		// A lastPresent of 0 means no present has been collected yet.
		if (data.lastPresent == 0)
			return TimeSpan.Zero;
		// Collected 4 hours ago leaves 6h - 4h = 2h; after more than 6 hours the difference is
		// negative and is clamped to zero.
		TimeSpan left = PRESENT_INTERVAL - TimeSpan.FromSeconds(Now() - data.lastPresent);
		return left > TimeSpan.Zero ? left : TimeSpan.Zero;
	}

	public static void SetPresentCollected() {
		data.presents++;
		data.lastPresent = Now();
	}

	public static int GetPresentsCollected() { return data.presents; }

	// Selection and ownership

	public static int GetVehicle() { return data.vehicle; }
	public static void SetVehicle(int vehicleIndex) { data.vehicle = vehicleIndex; }
	public static int GetDriver() { return data.driver; }
	public static void SetDriver(int driver) { data.driver = driver; }
	public static int GetCostume(int driver) { return data.costume[driver]; }
	public static void SetCostume(int driver, int costumeIndex) { data.costume[driver] = costumeIndex; }

	public static bool GetVehicleAvailable(int vehicleIndex) { return data.vehicles.Contains(vehicleIndex); }
	public static bool GetCostumeAvailable(int costumeIndex) { return data.costumes.Contains(costumeIndex); }

	/// <summary>
	/// Duplicates are ignored, so each index is listed once and the vehicles and costumes stats
	/// count each item once.
	/// </summary>
	public static void SetVehicleUnlocked(int vehicleIndex) {
		if (!data.vehicles.Contains(vehicleIndex))
			data.vehicles.Add(vehicleIndex);
	}

	public static void SetCostumeUnlocked(int costumeIndex) {
		if (!data.costumes.Contains(costumeIndex))
			data.costumes.Add(costumeIndex);
	}

	/// <summary>Owned fraction 0..1; secret vehicles (and costumes outside every map location) count only when asked.</summary>
	public static float VehiclesOwned(bool withSecret) {
		// With 10 vehicles, 2 of them secret, and 4 of the other 8 owned, the result without
		// secrets is 4 / 8 = 0.5.
		VehicleInfo[] all = Array.FindAll(VehicleInfoSet.instance.data, v => withSecret || !v.available_secret);
		return all.Length == 0 ? 0 : (float)Array.FindAll(all, v => GetVehicleAvailable(v.index)).Length / all.Length;
	}

	public static float CostumesOwned(bool withSecret) {
		ThemeMapDatabase.MapLocation[] locations = ThemeMapDatabase.instance.content;
		CostumeItemInfo[] all = Array.FindAll(CostumeInfoSet.instance.data, c => withSecret || Array.Exists(locations, l => Array.IndexOf(l.costumes, c.index) >= 0));
		return all.Length == 0 ? 0 : (float)Array.FindAll(all, c => GetCostumeAvailable(c.index)).Length / all.Length;
	}

	public static VehicleInfo[] GetEligiblePrizeCars() {
		return Array.FindAll(VehicleInfoSet.instance.data, v => v.prize && !GetVehicleAvailable(v.index));
	}

	public static CostumeItemInfo[] GetEligiblePrizeCostumes() {
		return Array.FindAll(CostumeInfoSet.instance.data, c => c.prize && !GetCostumeAvailable(c.index));
	}

	/// <summary>Records each map location whose vehicles or costumes are now all owned; true if any was new.</summary>
	public static bool ProcessSetsUnlocked() {
		bool changed = false;
		ThemeMapDatabase.MapLocation[] locations = ThemeMapDatabase.instance.content;
		for (int i = 0; i < locations.Length; i++) {
			string theme = locations[i].theme.themeUIname;
			// TrueForAll is true for an empty array, so a location with no vehicles or costumes is
			// recorded as complete on the first call.
			if (!data.vehicleSets.Contains(i) && Array.TrueForAll(locations[i].vehicles, GetVehicleAvailable)) {
				data.vehicleSets.Add(i);
				Analytics.UnlockedAllVehiclesInTheme(theme);
				changed = true;
			}
			if (!data.costumeSets.Contains(i) && Array.TrueForAll(locations[i].costumes, GetCostumeAvailable)) {
				data.costumeSets.Add(i);
				Analytics.UnlockedAllCostumesInTheme(theme);
				changed = true;
			}
		}
		return changed;
	}

	/// <summary>Adds the themes of the map locations the applied distance has reached.</summary>
	public static void AppendUnlockedThemes(ref List<int> themes) {
		foreach (ThemeMapDatabase.MapLocation l in ThemeMapDatabase.instance.content) {
			// A location whose theme is not in ThemeInfoSet gives -1 and is skipped, and a theme
			// already in the list is not added again.
			int theme = Array.IndexOf(ThemeInfoSet.instance.data, l.theme);
			if (l.unlockDistance <= data.applied && theme >= 0 && !themes.Contains(theme))
				themes.Add(theme);
		}
	}

	// Power-ups

	public static int GetTotalArmorCount() { return data.armor; }
	public static int GetTotalShieldCount() { return data.shield; }
	public static int GetTotalLMGCount() { return data.lmg; }
	public static int GetTotalRocketCount() { return data.rockets; }

	/// <summary>Takes one held power-up for a run; false when none is held.</summary>
	public static bool UsePowerup(Vehicle.Ability ability) {
		switch (ability) {
			// Missiles take from the rockets count; any ability other than these four falls
			// through to false.
			case Vehicle.Ability.Armor: return Take(ref data.armor);
			case Vehicle.Ability.Shield: return Take(ref data.shield);
			case Vehicle.Ability.LMG: return Take(ref data.lmg);
			case Vehicle.Ability.Missiles: return Take(ref data.rockets);
		}
		return false;
	}

	static bool Take(ref int count) {
		if (count <= 0)
			return false;
		count--;
		return true;
	}

	// Trial

	public static bool IsTrialAvailable() {
		// Offered once per save, since trialVehicle stays set after a trial, and only while some
		// non-secret vehicle is still unowned.
		return data.trialVehicle < 0 && Array.Exists(VehicleInfoSet.instance.data, v => !v.available_secret && !GetVehicleAvailable(v.index));
	}

	/// <summary>Drives vehicleIndex for a few runs; ApplySessionStats counts them down.</summary>
	public static void StartTrial(int vehicleIndex) {
		// Remembers the previous selection so ApplySessionStats can restore it when the trial runs
		// out.
		data.trialPrev = data.vehicle;
		data.trialVehicle = data.vehicle = vehicleIndex;
		data.trialRuns = TRIAL_RUNS;
	}

	/// <summary>True once, for the first caller after the trial's runs are used up while the vehicle is still not owned.</summary>
	public static bool IsTrialComplete() {
		// trialRuns reaches 0 through ApplySessionStats; setting it to -1 makes later calls here,
		// and the countdown there, skip this trial.
		if (data.trialVehicle < 0 || data.trialRuns != 0 || GetVehicleAvailable(data.trialVehicle))
			return false;
		data.trialRuns = -1;
		return true;
	}

	// Achievements

	public static void ApplyAchievements() {
		foreach (KeyValuePair<string, GameCenter_GPGSConfig.Achievement> a in GameCenter_GPGSConfig.instance.achievements)
			Achievements.SetProgress(a.Key, (int)Math.Min(StatValue(a.Value.stat), int.MaxValue), a.Value.target);
		Achievements.ReportAll();
	}

	static long StatValue(string stat) {
		switch (stat) {
			// Distances are truncated to whole units; any other stat name is looked up in
			// MissionsSystem.
			case "best": return (long)data.best;
			case "total": return (long)data.total;
			case "vehicles": return data.vehicles.Count;
			case "costumes": return data.costumes.Count;
		}
		return MissionsSystem.GetStat(stat);
	}

	// Purchases

	public static bool HasInAppPurchasedAnything() { return data.purchased; }
	public static bool HasPaidToRemoveAds() { return data.noAds; }

	static void OnTransactionUpdate(string productId, StoreManager.SKPaymentTransactionState state) {
		// Only the Purchased state grants anything; every other state is ignored.
		if (state != StoreManager.SKPaymentTransactionState.Purchased)
			return;
		Grant(productId);
		data.purchased = true;
		BrakesOffers.RecordPurchase(productId);
		// Saves straight away rather than waiting for the next Save call.
		Save();
	}

	static void Grant(string productId) {
		// The id is tried as a pack, then a vehicle, a costume, the remove-ads product, then as
		// prefix.number; a pack grants each of its product ids through this same method.
		PurchasePacks.Pack pack = PurchasePacks.GetPackFromPackProductID(productId);
		VehicleInfo vehicle = VehicleInfoSet.instance.GetData(productId);
		CostumeItemInfo costume = CostumeInfoSet.instance.GetData(productId);
		int dot = productId.LastIndexOf('.'), n;
		if (pack != null)
			Array.ForEach(pack.productIDs, Grant);
		else if (vehicle != null)
			SetVehicleUnlocked(vehicle.index);
		else if (costume != null)
			SetCostumeUnlocked(costume.index);
		else if (productId == "rider.removeads")
			data.noAds = true;
		else if (dot > 0 && int.TryParse(productId.Substring(dot + 1), out n)) {
			// The id splits at its last dot, so fb.shield.5 becomes fb.shield and 5 and adds 5
			// shields.
			switch (productId.Substring(0, dot)) {
				case "fb.armor": data.armor += n; break;
				case "fb.shield": data.shield += n; break;
				case "fb.mguns": data.lmg += n; break;
				case "fb.rockets": data.rockets += n; break;
				case "fb.multipickup":
					// Adds n of each of the four power-ups.
					data.armor += n; data.shield += n; data.lmg += n; data.rockets += n;
					break;
				case "fb.distance":
					// fb.distance.1/2/3/6/7 are tiers 0..4, each selling the next tier value (as the offers show).
					float[] tiers = ShopItemDataSet.instance.flyerMileTiers;
					int tier = Array.IndexOf(DISTANCE_PRODUCTS, n) + 1;
					// A suffix outside the list makes IndexOf -1, so tier is 0 and nothing is
					// granted; the upper check keeps tier inside the tier array.
					if (tier > 0 && tier < tiers.Length)
						AddDistance(tiers[tier]);
					break;
			}
		}
	}
}
