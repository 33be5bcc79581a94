/*
 * Keeps local achievement progress (0 to 1) and a dirty flag for each achievement in two arrays.
 * Both arrays are indexed by each definition's integer id and sized from the config's achievement
 * count. Game code raises progress through the string-keyed SetProgress overloads, and ReportAll
 * then sends only flagged entries to the social platform as percentages. Refresh replaces local
 * state with the platform's values and clears every flag so those values are not sent back.
 */
using UnityEngine;

public static class Achievements
{
	/// <summary>
	/// The arrays must exist before any other call, so they are sized once, when the class is first
	/// touched.
	/// </summary>
	static Achievements()
	{
		Clear();
	}


	public static bool IdIsValid( string id )
	{
		return GameCenter_GPGSConfig.instance.achievements.ContainsKey( id );
	}

	public static void Clear()
	{
		int count = GameCenter_GPGSConfig.instance.achievements.Count;
		progress = new float[ count ];
		dirty = new bool [ count ];
	}

	/// <summary>
	/// Marks the entry dirty only when progress goes up, and the flag stays set until it is
	/// reported. A lower value is still stored but not flagged. Assumes id lies in 0..count-1.
	/// </summary>
	public static void SetProgress( int id, float progress )
	{
		dirty[ id ] |= ( Achievements.progress[ id ] < progress );
		Achievements.progress[ id ] = progress;
	}

	public static void SetProgress( string id, bool complete )
	{
		if ( !IdIsValid( id ) ) return;
		SetProgress( id, complete ? 1.0f : 0.0f );
	}

	public static void SetProgress( string id, float progress )
	{
		if ( !IdIsValid( id ) ) return;
		GameCenter_GPGSConfig.Achievement definition = GameCenter_GPGSConfig.instance.achievements[ id ];

		SetProgress( definition.id, progress );
	}

	public static void SetProgress( string id, int progress, int target )
	{
		// Example: 3 of 10 gives 0.3, and 12 of 10 clamps to 1. A positive progress over a zero
		// target divides to infinity and also clamps to 1.
		SetProgress( id, Mathf.Clamp01( (float)progress / (float)target ) );
	}

	public static float GetProgress( string id )
	{
		return IdIsValid( id ) ? progress[ GameCenter_GPGSConfig.instance.achievements[ id ].id ] : 0.0f;
	}

	public static void NoReport()
	{
		int count = GameCenter_GPGSConfig.instance.achievements.Count;
		for ( int i = 0; i < count; ++i )
			dirty[ i ] = false;
	}
	public static void ReportAll()
	{
		var achievements = GameCenter_GPGSConfig.instance.achievements.Values;
		foreach ( GameCenter_GPGSConfig.Achievement data in achievements )
		{
			// Flags are cleared even when there is no platform id, so those entries are dropped
			// rather than retried.
			if (!dirty[data.id]) continue ;
			dirty[data.id] = false;
			if (string.IsNullOrEmpty(data.gpgsID)) continue ;
			UnityEngine.Social.ReportProgress( data.gpgsID, progress[data.id] * 100.0f, null );
		}
	}

	public static GameCenter_GPGSConfig.Achievement GetAchievementFromGPGSID( string idStr )
	{
		var achievements = GameCenter_GPGSConfig.instance.achievements.Values;
		foreach ( GameCenter_GPGSConfig.Achievement Achievement in achievements )
			if ( Achievement.gpgsID == idStr ) return Achievement;
		return null;
	}

	public static GameCenter_GPGSConfig.Achievement GetAchievementFromGCID( string idStr )
	{
		var achievements = GameCenter_GPGSConfig.instance.achievements.Values;
		foreach ( GameCenter_GPGSConfig.Achievement Achievement in achievements )
			if ( Achievement.gamecenterID == idStr ) return Achievement;
		return null;
	}

	public static void Refresh()
	{
		UnityEngine.Social.LoadAchievements( ( UnityEngine.SocialPlatforms.IAchievement[] achievements ) =>
		{
			Clear();
			foreach ( UnityEngine.SocialPlatforms.IAchievement achvmnt in achievements )
			{
				GameCenter_GPGSConfig.Achievement achieve = GetAchievementFromGPGSID( achvmnt.id );
				if ( achieve == null ) continue;
				double percent = achvmnt.percentCompleted;

				SetProgress( achieve.id, (float)( percent * 0.01 ) );
			}
			// Loading after Clear flags every nonzero value as an increase, and clearing the flags
			// here stops those values being reported back.
			NoReport();
		} );
	}

	public static void Show()
	{
		UnityEngine.Social.ShowAchievementsUI();
	}

	public static void Reset()
	{
		Clear();
	}

	private static float[] progress;
	private static bool[] dirty;
}
