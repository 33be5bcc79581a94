/*
 * Loads the costume asset on first access only and numbers each entry by its array position.
 * Lookups go by id string, or by a theme location's list of costume indices.
 */
using System;
using UnityEngine;

/// <summary>Resources/CostumeInfoSet.json; a costume's index is its position.</summary>
public class CostumeInfoSet : ScriptableObject {

	public CostumeItemInfo[] data;

	static CostumeInfoSet loaded;

	public static CostumeInfoSet instance {
		get {
			if (!loaded) {
				loaded = Resources.Load<CostumeInfoSet>("CostumeInfoSet");
				// index is not serialized, so it is set after the load; e.g. data[3].index becomes
				// 3.
				for (int i = 0; i < loaded.data.Length; i++)
					loaded.data[i].index = i;
			}
			return loaded;
		}
	}

	/// <summary>
	/// Returns null when no id matches; GetCostume does the same lookup.
	/// </summary>
	public CostumeItemInfo GetData(string id) { return Array.Find(data, c => c.id == id); }

	public CostumeItemInfo GetCostume(string id) { return GetData(id); }

	/// <summary>Element 0 is the location's free costume.</summary>
	public CostumeItemInfo[] GetThemeLocationCostumes(int mapLocationIndex) {
		// Maps each stored index to its entry in data.
		return Array.ConvertAll(ThemeMapDatabase.instance.content[mapLocationIndex].costumes, i => data[i]);
	}
}
