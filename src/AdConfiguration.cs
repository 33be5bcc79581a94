/// <summary>Interstitial frequency, from remote settings with these defaults.</summary>
public static class AdConfiguration {

	/// <summary>
	/// Each property asks CloudSettings again on every read instead of caching the value. The
	/// second argument is the fallback used when no remote value exists, e.g. 5 games and 300
	/// seconds the first time, and 3 and 180 after that.
	/// </summary>
	public static bool interstitials { get { return CloudSettings.GetBoolean("interstitials", true); } }
	public static int maximumGamesFirstTime { get { return CloudSettings.GetInt("maximumGamesFirstTime", 5); } }
	public static int maximumGames { get { return CloudSettings.GetInt("maximumGames", 3); } }
	public static int maximumSecondsFirstTime { get { return CloudSettings.GetInt("maximumSecondsFirstTime", 300); } }
	public static int maximumSeconds { get { return CloudSettings.GetInt("maximumSeconds", 180); } }
	public static int minimumSeconds { get { return CloudSettings.GetInt("minimumSeconds", 60); } }
	public static int minimumGames { get { return CloudSettings.GetInt("minimumGames", 1); } }
}
