using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Resources/ThemeMapDatabase.json: the map locations in map-node order. Location art is under
/// ResourceRoot/Map/Locations/(id)/Icon|Photo|Background and ResourceRoot/Map/Pins/(id).
/// </summary>
public class ThemeMapDatabase : ScriptableObject {

	[Serializable]
	public class MapLocation {
		public string id, name, tagline, mapPlateStr, themePackID;
		public BrakesThemeInfo theme;
		public float unlockDistance;
		public Color mapPlateColor;
		/// <summary>Vehicle and costume indices; element 0 is the free reward for reaching the location.</summary>
		public int[] vehicles, costumes;
		[NonSerialized]
		public Sprite iconSprite, photoSprite, backgroundSprite;

		/// <summary>Calls back at once when the sprites are already loaded.</summary>
		public void LoadAssetsAsync(Action onLoaded) {
			if (backgroundSprite)
				onLoaded();
			else
				Global.instance.StartCoroutine(LoadAssets(onLoaded));
		}

		IEnumerator LoadAssets(Action onLoaded) {
			texturesLoading++;
			string path = Global.ResourceRoot + "/Map/Locations/" + id + "/";
			ResourceRequest icon = Resources.LoadAsync<Sprite>(path + "Icon");
			ResourceRequest photo = Resources.LoadAsync<Sprite>(path + "Photo");
			ResourceRequest background = Resources.LoadAsync<Sprite>(path + "Background");
			yield return icon;
			yield return photo;
			yield return background;
			iconSprite = icon.asset as Sprite;
			photoSprite = photo.asset as Sprite;
			backgroundSprite = background.asset as Sprite;
			texturesLoading--;
			onLoaded();
		}

		public void LoadPin(Action<Sprite> onLoaded) { Global.instance.StartCoroutine(LoadPinAsync(onLoaded)); }

		IEnumerator LoadPinAsync(Action<Sprite> onLoaded) {
			texturesLoading++;
			ResourceRequest pin = Resources.LoadAsync<Sprite>(Global.ResourceRoot + "/Map/Pins/" + id);
			yield return pin;
			texturesLoading--;
			onLoaded(pin.asset as Sprite);
		}
	}

	public MapLocation[] content;

	/// <summary>Location asset loads in flight.</summary>
	public static int texturesLoading;

	static ThemeMapDatabase loaded;

	public static ThemeMapDatabase instance {
		get {
			if (!loaded)
				loaded = Resources.Load<ThemeMapDatabase>("ThemeMapDatabase");
			return loaded;
		}
	}

	public MapLocation[] GetAllValidLocations() { return content; }

	public int GetFinalLevelIndex() { return content.Length - 1; }

	/// <summary>The last location's distance: the end of the map.</summary>
	public float GetFurthestDistance() { return content[content.Length - 1].unlockDistance; }

	/// <summary>Marks the travelled distance as shown on the map, and saves.</summary>
	public static void ApplyDistanceUpdate() {
		GameData.SetAppliedDistanceTotal(GameData.GetTravelledDistanceTotal());
		GameData.Save();
	}
}
