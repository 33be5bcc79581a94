/*
 * Holds one theme's fog and lighting values, which the apply methods copy to RenderSettings.
 * Tracks the current theme index in a static field that is filled on first read from the saved
 * preference.
 */
using UnityEngine;

/// <summary>A theme's scene settings, and the current theme (the saved preference until set).</summary>
public class ThemeInfo : ScriptableObject {

	const string PREFERENCE_KEY = "ThemePreference";

	public bool fog = true;
	public Color fogColor = Color.gray;
	public float fogStart = 50f, fogEnd = 400f;
	public Color ambientLight = Color.gray;

	public bool overrideLighting;
	public Vector3 lightRotation = new Vector3(50f, -30f, 0f);
	public Color lightColor = Color.white;
	public float lightIntensity = 1f;

	/// <summary>
	/// Stays -1 until a theme is set. The first read of currentIndex fills it in.
	/// </summary>
	static int index = -1;

	public static int currentIndex {
		get {
			// With no saved preference, -1 is passed to SetTheme, which turns it into theme 0.
			if (index < 0)
				SetTheme(GetThemePreference());
			return index;
		}
	}

	public static ThemeInfo current { get { return ThemeInfoSet.instance.data[currentIndex]; } }

	/// <summary>An index outside the theme set selects theme 0.</summary>
	public static void SetTheme(int themeIndex) {
		// For example, with 4 themes, 3 stays 3, while 4 or -1 become 0.
		index = themeIndex >= 0 && themeIndex < ThemeInfoSet.instance.data.Length ? themeIndex : 0;
	}

	/// <summary>-1 when none was saved.</summary>
	public static int GetThemePreference() { return PlayerPrefs.GetInt(PREFERENCE_KEY, -1); }

	public static void SetThemePreference(int themeIndex) {
		PlayerPrefs.SetInt(PREFERENCE_KEY, themeIndex);
		// Written out now. The current index is not changed, only what a later first read of
		// currentIndex picks up.
		PlayerPrefs.Save();
	}

	public void ApplyFogSettings() {
		RenderSettings.fog = fog;
		// Fog is always linear, so only the start and end distances shape it.
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogStartDistance = fogStart;
		RenderSettings.fogEndDistance = fogEnd;
	}

	public void ApplyAmbientLightSettings() { RenderSettings.ambientLight = ambientLight; }
}
