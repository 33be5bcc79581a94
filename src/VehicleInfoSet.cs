using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Resources/VehicleInfoSet.json; a vehicle's index is its position.</summary>
public class VehicleInfoSet : ScriptableObject {

	public VehicleInfo[] data;

	static VehicleInfoSet loaded;

	public static VehicleInfoSet instance {
		get {
			if (!loaded) {
				loaded = Resources.Load<VehicleInfoSet>("VehicleInfoSet");
				for (int i = 0; i < loaded.data.Length; i++)
					loaded.data[i].index = i;
			}
			return loaded;
		}
	}

	public VehicleInfo GetData(string id) { return Array.Find(data, v => v.id == id); }

	/// <summary>Element 0 is the location's free vehicle.</summary>
	public VehicleInfo[] GetThemeLocationVehicles(int mapLocationIndex) {
		return Array.ConvertAll(ThemeMapDatabase.instance.content[mapLocationIndex].vehicles, i => data[i]);
	}

	/// <summary>Adds the themes that owned vehicles bring with them.</summary>
	public static void AppendUnlockedThemes(ref List<int> themes) {
		foreach (VehicleInfo v in instance.data)
			if (v.themeOverride >= 0 && GameData.GetVehicleAvailable(v.index) && !themes.Contains(v.themeOverride))
				themes.Add(v.themeOverride);
	}
}
