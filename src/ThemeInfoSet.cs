using UnityEngine;

/// <summary>Resources/ThemeInfoSet.json: paths of the theme assets, in theme index order.</summary>
public class ThemeInfoSet : ScriptableObject {

	public ThemeInfo[] data;

	static ThemeInfoSet loaded;

	public static ThemeInfoSet instance { get { return loaded ? loaded : (loaded = Resources.Load<ThemeInfoSet>("ThemeInfoSet")); } }
}
