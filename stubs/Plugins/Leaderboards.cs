// Stand-in for the Play Games / Game Center leaderboards: the player is never signed in.
using System;

public static class Leaderboards {
	public static void Show(string leaderboardId) {
		Console.Error.WriteLine("[Leaderboards] Show " + leaderboardId + ": not signed in");
	}

	public static void ReportScore(string leaderboardId, long score, bool showNotification, Action<bool> callback) {
		Console.Error.WriteLine("[Leaderboards] ReportScore " + leaderboardId + " " + score + ": not signed in");
		callback?.Invoke(false);
	}
}
