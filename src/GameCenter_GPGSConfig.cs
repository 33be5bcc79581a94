using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Resources/GameCenter_GPGSConfig.json: the achievements, keyed by name. Each one's progress is
/// GameData's value of stat against target.
/// </summary>
public class GameCenter_GPGSConfig : ScriptableObject {

	[Serializable]
	public class Achievement {
		public string name, gpgsID, gamecenterID, stat;
		public int target;
		/// <summary>Position in the list, 0..n-1.</summary>
		[NonSerialized]
		public int id;
	}

	public Achievement[] list;
	[NonSerialized]
	public Dictionary<string, Achievement> achievements;

	static GameCenter_GPGSConfig loaded;

	public static GameCenter_GPGSConfig instance {
		get {
			if (!loaded) {
				loaded = Resources.Load<GameCenter_GPGSConfig>("GameCenter_GPGSConfig");
				loaded.achievements = new Dictionary<string, Achievement>();
				for (int i = 0; i < loaded.list.Length; i++) {
					loaded.list[i].id = i;
					loaded.achievements[loaded.list[i].name] = loaded.list[i];
				}
			}
			return loaded;
		}
	}
}
