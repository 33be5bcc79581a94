// Stand-in for the interstitial ad SDK: no ad is loaded unless a test makes one available.
using System;

public static class InterstitialAd {
	static bool available, showing;

	/// <summary>Test hook: one interstitial is loaded (used up when shown).</summary>
	public static void SetAdAvailable(bool value) {
		available = value;
	}

	public static void LoadAd() {
		Console.Error.WriteLine("[InterstitialAd] LoadAd: " + (available ? "ad ready" : "no fill"));
	}

	public static void CleanUp() {
		available = showing = false;
		Console.Error.WriteLine("[InterstitialAd] CleanUp");
	}

	/// <summary>True if an ad was shown; it covers the screen until the next frame.</summary>
	public static bool ShowAd() {
		if (!available) {
			Console.Error.WriteLine("[InterstitialAd] ShowAd: no ad loaded");
			return false;
		}
		available = false;
		showing = true;
		Console.Error.WriteLine("[InterstitialAd] ShowAd: shown");
		PluginLoop.Later(() => showing = false);
		return true;
	}

	public static bool IsClosed() {
		return !showing;
	}
}
