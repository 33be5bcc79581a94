// Stand-in for the banner ad SDK: requests are written to standard error.
using System;

public static class BannerAd {
	public static void ShowBanner(int x, int y) {
		Console.Error.WriteLine("[BannerAd] ShowBanner " + x + "," + y + ": no ad loaded");
	}

	public static void RemoveBanner() {
		Console.Error.WriteLine("[BannerAd] RemoveBanner");
	}
}
