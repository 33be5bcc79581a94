using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dated seasons. A season that was started is remembered in PlayerPrefs, so it is ended even
/// when it expires while the game is not running.
/// </summary>
public class SeasonsBase {

	public class Season {
		public readonly string id;
		internal readonly DateTime start, end;
		public bool active;
		internal readonly Action<Action> onStart, onEnd;
		internal readonly Action onSetup, onTeardown;

		public Season(string id, DateTime start, DateTime end, bool usingGifts, Action<Action> onStart, Action<Action> onEnd, Action onSetup, Action onTeardown) {
			this.id = id;
			this.start = start;
			this.end = end;
			this.onStart = onStart;
			this.onEnd = onEnd;
			this.onSetup = onSetup;
			this.onTeardown = onTeardown;
		}
	}

	static readonly List<Season> seasons = new List<Season>();
	static Action saveGame;

	/// <summary>Replaces the season list; a null list loads every season asset under Resources/Seasons.</summary>
	public static void Init(SeasonsObjectBase[] list, Action saveGame) {
		SeasonsBase.saveGame = saveGame;
		seasons.Clear();
		foreach (SeasonsObjectBase s in list ?? Resources.LoadAll<SeasonsObjectBase>("Seasons")) {
			s.BuildSeason();
			seasons.Add(s.season);
		}
	}

	/// <summary>Sets up each season whose [start, end) holds now (starting it once, remembered across launches)
	/// and ends each one that no longer does.</summary>
	public static void Update() {
		DateTime now = DateTime.Now;
		foreach (Season s in seasons) {
			string key = "Season." + s.id;
			bool inside = now >= s.start && now < s.end;
			if (inside && !s.active) {
				s.active = true;
				s.onSetup();
				if (PlayerPrefs.GetInt(key, 0) == 0) {
					PlayerPrefs.SetInt(key, 1);
					s.onStart(PlayerPrefs.Save);
				}
			}
			else if (!inside && (s.active || PlayerPrefs.GetInt(key, 0) == 1)) {
				s.active = false;
				PlayerPrefs.DeleteKey(key);
				s.onEnd(s.onTeardown);
			}
		}
	}

	public static void SaveGame() {
		if (saveGame != null)
			saveGame();
	}

	public static Season Get(string id) { return seasons.Find(s => s.id == id); }
}
