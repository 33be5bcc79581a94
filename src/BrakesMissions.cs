/*
 * Counts mission stats one at a time, then adds mission coin rewards and announces them to
 * listeners.
 */
using System;

public static class BrakesMissions {

	public static event Action<int> onAddMissionCoins;

	public static void AddStat(string key) { MissionsSystem.AddStat(key, 1); }

	internal static void AwardCoins(int coins) {
		GameData.AddPresentCoins(coins);
		if (onAddMissionCoins != null)
			onAddMissionCoins(coins);
	}
}
