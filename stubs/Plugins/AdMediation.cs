// Stand-in for the rewarded-video ad mediation SDK: no video is ready unless a test makes one available.
using System;

public static class AdMediation {
	static bool available;

	/// <summary>Test hook: one rewarded video is ready to show (used up when shown).</summary>
	public static void SetRewardedVideoAvailable(bool value) {
		available = value;
	}

	public static bool IsRewardedVideoAvailable() {
		return available;
	}

	public static int GetRewardAmount(string placement, int defaultAmount) {
		return defaultAmount;
	}

	/// <summary>On a later frame: onReward(rewardName, amount or 0 if nothing was shown), then onClosed.</summary>
	public static void ShowRewardedVideo(Action<string, int> onReward, Action onClosed, string placement, string rewardName, int rewardAmount) {
		bool shown = available;
		available = false;
		Console.Error.WriteLine("[AdMediation] ShowRewardedVideo " + placement + ": " + (shown ? "shown, reward " + rewardName + " " + rewardAmount : "no video available"));
		PluginLoop.Later(() => {
			onReward?.Invoke(rewardName, shown ? rewardAmount : 0);
			onClosed?.Invoke();
		});
	}
}
