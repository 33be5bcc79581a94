using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Missions from Resources/Missions.json, three per rank. A mission is complete when its stat
/// has grown by its target since the mission was assigned; completing a rank's three missions ranks up.
/// </summary>
public static class MissionsSystem {

	const int PER_RANK = 3;

	[Serializable]
	public class State {
		public int rank;
		public bool assigned;
		public long[] start = new long[PER_RANK];
		public bool[] done = new bool[PER_RANK];
		public List<string> keys = new List<string>();
		public List<long> values = new List<long>();
	}

	public class CompletionStubContainer {
		public string desc;
		public Action onComplete;
	}

	[Serializable]
	class Mission {
		public string stat;
		public long target;
		public int coins;
	}

	[Serializable]
	class MissionList {
		public Mission[] missions;
	}

	public static readonly IDictionary<string, long> Stats = new Dictionary<string, long>();
	public static event Action<CompletionStubContainer> onMissionCompleteNotification;
	public static event Action<CompletionStubContainer> onRankUpNotification;

	static State state = new State();
	static Mission[] missions;
	static bool[] notified = new bool[PER_RANK];
	static bool rankUpNotified;

	/// <summary>Once the player has finished a first run.</summary>
	public static bool Allowed() { return GameData.GetTravelledDistanceTotal() > 0; }

	/// <summary>Assigns the first missions the first time a run starts with missions allowed.</summary>
	public static void StartRound() {
		if (!state.assigned)
			Assign();
	}

	public static void DoPendingMissionCompletes() {
		if (!state.assigned || onMissionCompleteNotification == null)
			return;
		for (int i = 0; i < PER_RANK; i++) {
			Mission m = Get(i);
			if (m == null || state.done[i] || notified[i] || GetStat(m.stat) - state.start[i] < m.target)
				continue;
			int slot = i;
			notified[i] = true;
			onMissionCompleteNotification(new CompletionStubContainer {
				desc = Translation.Format("missions." + m.stat, m.target),
				onComplete = () => {
					state.done[slot] = true;
					if (Array.IndexOf(state.done, false) < 0)
						Analytics.CompletedAssignedMissions();
					BrakesMissions.AwardCoins(m.coins);
					GameData.Save();
					DoPendingRankUps();
				}
			});
		}
	}

	public static void DoPendingRankUps() {
		if (!state.assigned || rankUpNotified || onRankUpNotification == null || Get(0) == null || Array.IndexOf(state.done, false) >= 0)
			return;
		rankUpNotified = true;
		onRankUpNotification(new CompletionStubContainer {
			desc = Translation.Format("missions.rankup", state.rank + 2),
			onComplete = () => {
				Analytics.ClaimedRewardForMissions();
				state.rank++;
				Assign();
				GameData.Save();
			}
		});
	}

	/// <summary>The current rank, counted from 1.</summary>
	public static int GetRank() { return state.rank + 1; }

	/// <summary>A mission of the current rank as the completion popup words it, with whether it is done
	/// or how far along it is; empty past the last rank.</summary>
	public static string Describe(int slot) {
		Mission m = Get(slot);
		if (m == null)
			return string.Empty;
		string desc = Translation.Format("missions." + m.stat, m.target);
		long progress = state.assigned ? GetStat(m.stat) - state.start[slot] : 0;
		if (state.done[slot] || progress >= m.target)
			return Translation.Format("missions.done", desc);
		return Translation.Format("missions.progress", desc, progress, m.target);
	}

	static void Assign() {
		Analytics.RequestedNewMissions();
		state.assigned = true;
		rankUpNotified = false;
		for (int i = 0; i < PER_RANK; i++) {
			Mission m = Get(i);
			state.done[i] = notified[i] = false;
			state.start[i] = m != null ? GetStat(m.stat) : 0;
		}
	}

	static Mission Get(int slot) {
		if (missions == null)
			missions = JsonUtility.FromJson<MissionList>(Resources.Load<TextAsset>("Missions").text).missions;
		int n = state.rank * PER_RANK + slot;
		return n < missions.Length ? missions[n] : null;
	}

	internal static long GetStat(string key) {
		long value;
		Stats.TryGetValue(key, out value);
		return value;
	}

	internal static void AddStat(string key, long value) { Stats[key] = GetStat(key) + value; }

	internal static void Read(State saved) {
		state = saved ?? new State();
		notified = new bool[PER_RANK];
		rankUpNotified = false;
		Stats.Clear();
		for (int i = 0; i < state.keys.Count; i++)
			Stats[state.keys[i]] = state.values[i];
	}

	internal static State Write() {
		state.keys = new List<string>(Stats.Keys);
		state.values = new List<long>(Stats.Values);
		return state;
	}
}
