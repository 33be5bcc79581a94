// Stand-in for the Unity social platform API (signed out): each call writes one line to stderr
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public static class Social {
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			Console.Error.WriteLine("[Social] ReportProgress " + achievementID + " " + progress + ": not signed in");
			callback?.Invoke(false);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback) {
			Console.Error.WriteLine("[Social] LoadAchievements: not signed in");
			callback?.Invoke(new IAchievement[0]);
		}

		public static void ShowAchievementsUI() {
			Console.Error.WriteLine("[Social] ShowAchievementsUI: not signed in");
		}
	}
}
