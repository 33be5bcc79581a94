/*
 * Extends the base theme with the assets and settings this game uses for each theme: effect
 * overrides, wheel effects, scenery, UI art, audio and skybox fog. A static helper gathers
 * unlocked theme ids from the vehicle and game data sources.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs an effect type with the effect object listed for it in this theme.
/// </summary>
[Serializable]
public class FXOverride
{
	public FXManager.FXType		type;
	public GameObject			effect;
}

public class BrakesThemeInfo : ThemeInfo
{
	[Header( "Brakes/Rider Settings" )]

	[Tooltip( "Is this theme unlocked by default?" )]
	public bool unlocked = true;

	public Sprite	themeIcon;
	public FXOverride[]
					fxOverrides;

	public Material
					wheelTrail;
	public GameObject
					wheelGroundFX;
	public GameObject
					wheelWaterFX;
	public string ambienceSound;

	public GameObject
					diorama;
	public GameObject
					plinth;
	public GameObject
					costumePlinthOverride;

	[Tooltip( "This will override the sky gradient in the environment scene." )]
	public Material envSky;
	public GameObject[]
					envTrees;
	public Texture2D[]
					envSplats;

	public string	themeUIname = string.Empty;
	public Color themeIconBGColor = Color.blue;

	public float 	slowTimeIntensityScale = 1.0f;

	public string 	overrideLogoImage = string.Empty;
	public string 	overrideCoinFilename = string.Empty;
	public string 	overrideMusicFilename = string.Empty;
	public string 	overrideOutroFilename = string.Empty;
	
	[Header( "Skybox Settings" )]
	public string envScene = "Skybox";
	/// <summary>
	/// Colour channels run from 0 to 1, so 64/255 is about 0.25.
	/// </summary>
	public Color envFogColor = new Color( 64.0f / 255.0f, 111.0f / 255.0f, 85.0f / 255.0f );
	public float envFogStart = -37.72f;
	public float envFogEnd = 403.33f;

	public static List<int> GetUnlockedThemes()
	{
		// Returns one shared list that is cleared and refilled on each call, so a caller that
		// keeps the results across calls must copy them.
		unlockedThemeIDs.Clear();

		VehicleInfoSet.AppendUnlockedThemes( ref unlockedThemeIDs );
		GameData.AppendUnlockedThemes( ref unlockedThemeIDs );

		return unlockedThemeIDs;
	}

	private static List<int> unlockedThemeIDs = new List<int>();
}
