/*
 * Sends each gameplay, monetisation and UI event to up to three analytics sinks: a
 * GoogleAnalyticsV4 instance when getInstance returns one, Unity Analytics custom events, and, for
 * many events, DraranorAppsFlyer. Numbers are often bucketed into coarse strings for the
 * GoogleAnalyticsV4 category/action/label calls, while Unity receives raw or differently scaled
 * numbers. GameOver, GameQuit and GameReplay also log the current theme and screen orientation
 * through the private ThemeUsed and ScreenOrientation helpers. OpenScreen and
 * LastScreenPauseStatusChecker share three static fields to time how long a screen stays open,
 * excluding paused time once the pause handler is subscribed. Flush pushes queued data out of the
 * first two sinks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Stateless apart from the three screen-timing fields; every public method builds its payloads
/// from its arguments and global game data, so call order matters only for OpenScreen.
/// </summary>
public static class Analytics
{
	/// <summary>
	/// Forces queued GoogleAnalyticsV4 hits and buffered Unity events to be sent now;
	/// DraranorAppsFlyer is not flushed here.
	/// </summary>
	public static void Flush()
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		// Every GoogleAnalyticsV4 call in this class is guarded like this, so a missing instance
		// silently skips that sink while the others still receive the event.
		if(instance != null)
		{
			instance.DispatchHits();
		}
		UnityEngine.Analytics.Analytics.FlushEvents();
	}

	public static void LogException(Exception exception, bool isFatal)
	{
		// The whole body is wrapped so that a failure while reporting an exception, including a
		// null exception whose ToString throws, never escapes into the caller's own error
		// handling.
		try {
			GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
			if (instance != null) {
				instance.LogException(exception.ToString(), isFatal);
			}
		} catch (Exception) {
		}
	}

	public static void LogStartup(DateTime saveFileCreationDate, int mapDistance, int coinsInBank, int costumesOwned, int vehiclesOwned)
	{
		// Whole weeks since the save was created, truncated: a save 20 days old gives 20 / 7 = 2.
		int weeksSaved = (DateTime.UtcNow - saveFileCreationDate).Days / 7;
				
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			// The GoogleAnalyticsV4 labels are bucketed strings so the number of distinct labels
			// stays small; Unity below gets the raw numbers instead.
			instance.LogEvent("Startup", "saveAgeInWeeks", weeksSaved + " weeks", 0);
			
			// Rounds down to hundreds: 2345 coins gives 2345 / 100 = 23, then "2300 coins";
			// anything under 100 becomes "0 coins".
			instance.LogEvent("Startup", "coinsInBank", (coinsInBank < 100) ? "0 coins" : (coinsInBank / 100) + "00 coins", 0);
		
			// Rounds down to thousands: 4500 gives "4000m", 999 gives "0m".
			instance.LogEvent("Startup", "mapDistance", (mapDistance < 1000) ? "0m" : (mapDistance / 1000) + "000m", 0);
			
			// Rounds down to tens and appends "%": 37 gives "30%"; the same rule applies to
			// vehiclesOwned below.
			instance.LogEvent("Startup", "costumesOwned", (costumesOwned < 10) ? "0%" : (costumesOwned / 10) + "0%", 0);
			
			instance.LogEvent("Startup", "vehiclesOwned", (vehiclesOwned < 10) ? "0%" : (vehiclesOwned / 10) + "0%", 0);
		}
        UnityEngine.Analytics.Analytics.CustomEvent("Startup", new Dictionary<string, object>{
            {"saveAgeInWeeks", weeksSaved},
            {"coinsInBank", coinsInBank},
            {"mapDistance", mapDistance},
            {"costumesOwned%", costumesOwned},
            {"vehiclesOwned%", vehiclesOwned},
        });
		// DraranorAppsFlyer only receives the save age, as a string, out of the five startup
		// values.
		DraranorAppsFlyer.Event("Startup", new Dictionary<string, string>{
			{"saveAgeInWeeks", weeksSaved.ToString()}
		});
	}

	/// <summary>
	/// When the currently timed screen was opened, pushed forward by each paused interval so pauses
	/// are not counted.
	/// </summary>
	private static	DateTime	lastScreenTime;
	/// <summary>
	/// Name of the screen being timed; null before the first OpenScreen call and briefly inside
	/// OpenScreen after a report.
	/// </summary>
	private static string		lastScreen;
	/// <summary>
	/// Set when the app pauses and read on resume to measure the paused interval.
	/// </summary>
	private static DateTime		pauseTime;
		
	/// <summary>
	/// Subscribed to GameManager.onApplicationPause by OpenScreen; true marks the start of a pause,
	/// false adds the paused span to lastScreenTime so the next report excludes it.
	/// </summary>
	private static void LastScreenPauseStatusChecker(bool pauseStatus)
	{
		if (pauseStatus)
		{
			pauseTime = DateTime.UtcNow;
		}
		else
		{
			lastScreenTime += DateTime.UtcNow - pauseTime;
		}
	}	

	/// <summary>
	/// Reports time spent on the previous screen when a different screen opens, then starts timing
	/// the new one.
	/// </summary>
	public static void OpenScreen(string screenName)
	{
		// lastScreen is null on entry only until a non-null screen has been stored, so the pause
		// handler is normally added once.
		if (lastScreen == null)
		{
			GameManager.onApplicationPause += LastScreenPauseStatusChecker;
		}
		
		// Reopening the same screen does nothing, so its timer keeps running from the original
		// open.
		if(lastScreen != null && ! DraranorString.Compare(lastScreen, screenName))
		{
			TimeSpan diff = DateTime.UtcNow - lastScreenTime;
			// Switches within 0.25 s are ignored entirely: nothing is logged and lastScreen is not
			// cleared, so the new screen is not tracked and the old screen keeps its start time.
			if (diff.TotalSeconds > 0.25)
			{
				GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
				int seconds = (int)diff.TotalSeconds;
				if(instance != null)
				{
					// Buckets to tens of seconds: 37 s gives 37 / 10 = 3, then "30 seconds"; under
					// 10 s gives "0 seconds".
					instance.LogEvent("Screen", "timeSpent", (seconds < 10) ? "0 seconds" : (seconds / 10) + "0 seconds", 0);
				}	
				
				UnityEngine.Analytics.Analytics.CustomEvent("Screen", new Dictionary<string, object>{
					{"timeSpent", (int)diff.TotalSeconds},
				});
				// Clearing lastScreen lets the block below start timing the new screen.
				lastScreen = null;
			}
		}
		// Reached with null on the first call or after a report; otherwise the old screen remains
		// tracked.
		if(lastScreen == null)
		{
			lastScreen = screenName;
			lastScreenTime = DateTime.UtcNow;
		}
	}

	/// <summary>
	/// zone and result are passed straight through to all three sinks, with zone as the
	/// GoogleAnalyticsV4 action and result as its label.
	/// </summary>
	public static void AdvertisingEvent(string zone, string result)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("Ad", zone, result, 0);
		}	
		UnityEngine.Analytics.Analytics.CustomEvent("Ad", new Dictionary<string, object>{
			{"zone", zone},
			{"result", result},
		});
		DraranorAppsFlyer.Event("Ad", new Dictionary<string, string>{
			{"zone", zone},
			{"result", result}
		});
	}

	/// <summary>
	/// Sends DraranorAppsFlyer an event with no parameters; Unity gets a shared AdWatched event,
	/// distinguished from interstitials only by type.
	/// </summary>
	public static void RewardAdSuccess()
	{
		Dictionary<string, string> eventValues = new Dictionary<string, string> ();
		DraranorAppsFlyer.Event ("Reward_Ad_watched", eventValues );
		
		UnityEngine.Analytics.Analytics.CustomEvent("AdWatched", new Dictionary<string, object> {
			{"type", "reward"}
		});
	}

	public static void InterstitialAdSuccess()
	{
		Dictionary<string, string> eventValues = new Dictionary<string, string> ();
		DraranorAppsFlyer.Event ("Interstitial_Ad_watched", eventValues );

		UnityEngine.Analytics.Analytics.CustomEvent("AdWatched", new Dictionary<string, object> {
			{"type", "interstitial"}
		});
	}

	/// <summary>
	/// Unity is called first here, then GoogleAnalyticsV4 with action and product as action and
	/// label.
	/// </summary>
	public static void IAPEvent(string action, string product)
	{
		UnityEngine.Analytics.Analytics.CustomEvent("IAP", new Dictionary<string, object>{
			{"action", action},
			{"product", product}
		});	
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("IAP", action, product, 0);
		}	
		DraranorAppsFlyer.Event("IAP", new Dictionary<string, string>{
			{"product", product},
			{"action", action}
		});
	}

	/// <summary>
	/// Same three-sink shape as IAPEvent, under the CoinsForProduct event name.
	/// </summary>
	public static void CoinsForProductEvent(string action, string product)
	{
		UnityEngine.Analytics.Analytics.CustomEvent("CoinsForProduct", new Dictionary<string, object>{
			{"action", action},
			{"product", product}
		});	
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("CoinsForProduct", action, product, 0);
		}	
		DraranorAppsFlyer.Event("CoinsForProduct", new Dictionary<string, string> {
			{"product", product},
			{"action", action}
		});
	}
	/// <summary>
	/// Both sinks receive amount divided by 10^12: an amount of 2990000000000 is reported as 2.99,
	/// and Convert.ToString turns it into the price string for DraranorAppsFlyer with a fixed
	/// quantity of "1".
	/// </summary>
	public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
	{
		UnityEngine.Analytics.Analytics.Transaction(productId, amount/1000000000000, currency, receiptPurchaseData, signature);
		DraranorAppsFlyer.PurchaseEvent (productId, currency, Convert.ToString(amount/1000000000000), "1");
	}

	/// <summary>
	/// index must be a valid position in VehicleInfoSet.instance.data; the id is read once for the
	/// first two sinks and again for DraranorAppsFlyer.
	/// </summary>
	public static void VehicleSelected(int index)
	{
		string id = VehicleInfoSet.instance.data [index].id;
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("Vehicle", "Selected", id, 0);
		}	
		UnityEngine.Analytics.Analytics.CustomEvent("VehicleSelected", new Dictionary<string, object>{
			{"id", id}
		});
		
		DraranorAppsFlyer.Event("VehicleSelected", new Dictionary<string, string> {
			{"vehicleId", VehicleInfoSet.instance.data [index].id}
		});
	}

	/// <summary>
	/// Same as VehicleSelected but reads the id through GetId on the costume data.
	/// </summary>
	public static void CostumeSelected(int index)
	{
		string id = CostumeInfoSet.instance.data [index].GetId ();
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("Costume", "Selected", id, 0);
		}	
		UnityEngine.Analytics.Analytics.CustomEvent("CostumeSelected", new Dictionary<string, object>{
			{"id", id}
		});
		
		DraranorAppsFlyer.Event("CostumeSelected", new Dictionary<string, string> {
			{"costumeId", CostumeInfoSet.instance.data [index].GetId()}
		});
	}
	
	/// <summary>
	/// DraranorAppsFlyer gets the network name as the event name and the action as a key with an
	/// empty value; GoogleAnalyticsV4 logs it as a social hit with an empty target.
	/// </summary>
	public static void SocialEvent(string network, string action)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogSocial(network, action, string.Empty);
		}
		UnityEngine.Analytics.Analytics.CustomEvent("SocialEvent", new Dictionary<string, object>{
			{"network", network},
			{"action", action},
		});
		DraranorAppsFlyer.Event(network, new Dictionary<string, string> {
			{action, string.Empty}
		});
	}

    /// <summary>
    /// bGhostRun picks the ghost variant of every event name or type, and ThemeUsed and
    /// ScreenOrientation always follow the main events.
    /// </summary>
    public static void GameOver(float travelled, bool bGhostRun = false)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			// Rounds down to hundreds and pads to two digits: 1234.5 gives 12, then "1200m"; 560
			// gives 5, then "05", then "0500m".
			instance.LogEvent("Game", bGhostRun ? "GameOverGhost" : "GameOver", (Mathf.FloorToInt(travelled * 0.01f)).ToString("D2") + "00m", 0);
		}	

		// Unity gets a much coarser value, the floor of travelled / 10000: 1234.5 gives 0 and
		// 25000 gives 2.
		UnityEngine.Analytics.Analytics.CustomEvent("GameOver", new Dictionary<string, object>{
			{"type", bGhostRun ? "Ghost" : "Normal"},
			{"travelled", Mathf.FloorToInt(travelled * 0.0001f)},
		});
		// GameOverV2 carries exactly the same payload as GameOver.
		UnityEngine.Analytics.Analytics.CustomEvent("GameOverV2", new Dictionary<string, object>{
            {"type", bGhostRun ? "Ghost" : "Normal"},
            {"travelled", Mathf.FloorToInt(travelled * 0.0001f)},
        });
        DraranorAppsFlyer.Event ("Game", new Dictionary<string, string> { { bGhostRun ? "GameOverGhost" : "GameOver", (Mathf.FloorToInt (travelled * 0.01f)).ToString ("D2") + "00m" } });
		ThemeUsed(bGhostRun);
		ScreenOrientation();
	}	

	/// <summary>
	/// Uses the same hundred-metre label and ten-thousand scaling as GameOver, but logs under the
	/// GameOver/GameOverV2 events with type NewBestDistance and adds no theme or orientation
	/// events.
	/// </summary>
	public static void NewBest(float travelled)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("Game", "NewBestDistance", (Mathf.FloorToInt(travelled * 0.01f)).ToString("D2") + "00m", 0);
		}	
		UnityEngine.Analytics.Analytics.CustomEvent("GameOver", new Dictionary<string, object>{
			{"type", "NewBestDistance"},
			{"travelled", Mathf.FloorToInt(travelled * 0.0001f)},
		});
        UnityEngine.Analytics.Analytics.CustomEvent("GameOverV2", new Dictionary<string, object>{
            {"type", "NewBestDistance"},
            {"travelled", Mathf.FloorToInt(travelled * 0.0001f)},
        });
        DraranorAppsFlyer.Event ("Game", new Dictionary<string, string> { { "NewBestDistance", (Mathf.FloorToInt (travelled * 0.01f)).ToString ("D2") + "00m" } });
    }
    
	/// <summary>
	/// Logs an empty label; DraranorAppsFlyer gets Quit or QuitGhost as a key with an empty value.
	/// </summary>
	public static void GameQuit(bool bGhostRun = false)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("Game", bGhostRun ? "QuitGhost" : "Quit", string.Empty, 0);
		}	

		UnityEngine.Analytics.Analytics.CustomEvent("GameQuit", new Dictionary<string, object>{
			{"type", bGhostRun ? "Ghost" : "Normal"}
		});
		DraranorAppsFlyer.Event("Game", new Dictionary<string, string> { { bGhostRun ? "QuitGhost" : "Quit", string.Empty } });
		ThemeUsed(bGhostRun);
		ScreenOrientation();
	}	

	/// <summary>
	/// Replays are reported through the GameOver and GameOverV2 events with type Replay, and
	/// ThemeUsed is told this is a replay rather than a ghost run.
	/// </summary>
	public static void GameReplay()
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("Game", "Replay", string.Empty, 0);
		}	

		UnityEngine.Analytics.Analytics.CustomEvent("GameOver", new Dictionary<string, object>{
			{"type", "Replay"}
		});
        UnityEngine.Analytics.Analytics.CustomEvent("GameOverV2", new Dictionary<string, object>{
            {"type", "Replay"}
        });
        DraranorAppsFlyer.Event("Game", new Dictionary<string, string> { { "Replay", string.Empty } });
		ThemeUsed(false, true);
		ScreenOrientation();
	}	

	/// <summary>
	/// The coin count goes unbucketed to GoogleAnalyticsV4 as the label text and to Unity as a
	/// number.
	/// </summary>
	public static void CoinsCollectedInRun(int coins)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("CoinsCollected", "PerRun", coins.ToString(), 0);
		}
		
		UnityEngine.Analytics.Analytics.CustomEvent("CoinsCollected", new Dictionary<string, object>{
			{"value", coins},
			{"type", "PerRun"},
		});
	}

	/// <summary>
	/// The entry at ThemeInfo.currentIndex must be a BrakesThemeInfo, since the as cast yields null
	/// otherwise and reading themeUIname would then throw.
	/// </summary>
	private static void ThemeUsed(bool bGhostRun = false, bool bReplay = false)
	{
		BrakesThemeInfo brakesThemeInfo = ThemeInfoSet.instance.data[ThemeInfo.currentIndex] as BrakesThemeInfo;
		
        GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			// Ghost takes precedence over replay; with neither flag the label is "Game" here but
			// "Normal" in the Unity payload below.
			instance.LogEvent("ThemeUsed", brakesThemeInfo.themeUIname, bGhostRun ? "Ghost" : bReplay ? "Replay" : "Game", 0);
		}
		
		Dictionary<string, object> custom = new Dictionary<string, object> ();
		
		custom.Add ("theme", brakesThemeInfo.themeUIname);
		
		custom.Add ("type", bGhostRun ? "Ghost" : bReplay ? "Replay" : "Normal");
		
		UnityEngine.Analytics.Analytics.CustomEvent ("ThemeUsed", custom);
	}

	/// <summary>
	/// position64 packs the vector into one long so it fits the numeric value slot of
	/// GoogleAnalyticsV4 and a single Unity field.
	/// </summary>
	public static void VehicleCrash(string section, Vector3 position)
	{
		// x is truncated to a whole number in the upper 32 bits and y to an int whose bit pattern
		// fills the lower 32: x 3.7, y -1 gives (3 << 32) | 0xFFFFFFFF = 17179869183; z is
		// dropped.
		long position64 = ((long)position.x << 32) | (uint)(int)position.y;
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("VehicleCrash", "Section", section, position64);
		}
		UnityEngine.Analytics.Analytics.CustomEvent("VehicleCrash", new Dictionary<string, object>{
			{"section", section},
			{"position", position64}
		});
		// DraranorAppsFlyer receives only the section, not the packed position.
		DraranorAppsFlyer.Event("VehicleCrash", new Dictionary<string, string> { { "section", section } });
	}

    /// <summary>
    /// Reads GameManager.instance, so it needs the game manager to exist; called after each game
    /// end, quit or replay.
    /// </summary>
    private static void ScreenOrientation()
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("OrientationUsed", GameManager.instance.orientation.ToString(), string.Empty, 0);
		}
		UnityEngine.Analytics.Analytics.CustomEvent("OrientationUsed", new Dictionary<string, object>{
			{"value", GameManager.instance.orientation.ToString()}
		});
	}

	/// <summary>
	/// The amount is embedded in the GoogleAnalyticsV4 label, e.g. 50 becomes "Coins_50", while
	/// Unity gets it as a number under the key ammount.
	/// </summary>
	public static void PresentCollected(int value)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("Present", "Collected", "Coins_" + value, 0);
		}
		UnityEngine.Analytics.Analytics.CustomEvent("PresentCollected", new Dictionary<string, object>{
			{"currency", "coins"},
			{"ammount", value}
		});
		DraranorAppsFlyer.Event("Present", new Dictionary<string, string>{
			{"Collected", "Coins_" + value}
		});
	}

	/// <summary>
	/// GoogleAnalyticsV4 gets "Equipped" or an empty label, while the other two sinks get
	/// bool.ToString, "True" or "False".
	/// </summary>
	public static void PrizeAwarded(int index, bool Equipped)
	{
		string id = VehicleInfoSet.instance.data [index].id;

		string equipped = (Equipped) ? "Equipped" : string.Empty;

		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("Prize_v2", id, equipped, 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("PrizeVehicle_v2", new Dictionary<string, object>{
			{"vehicleId", id},
			{"Equipped", Equipped.ToString()}
		});
		DraranorAppsFlyer.Event("Prize_v2", new Dictionary<string, string>{
			{"Equipped", Equipped.ToString()},
			{"vehicleId", VehicleInfoSet.instance.data [index].id}
		});
	}

	/// <summary>
	/// The Unity event name lacks the _v2 suffix used by the other two sinks.
	/// </summary>
	public static void PrizeCostumeAwarded(int index, bool Equipped)
	{
		string id = CostumeInfoSet.instance.data [index].GetId ();

		string equipped = (Equipped) ? "Equipped" : string.Empty;

		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("PrizeCostume_v2", id, equipped, 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("PrizeCostume", new Dictionary<string, object>{
			{"costumeId", id},
			{"Equipped", Equipped.ToString()}
		});
		DraranorAppsFlyer.Event("PrizeCostume_v2", new Dictionary<string, string>{
			{"Equipped", Equipped.ToString()},
			{"costumeId", CostumeInfoSet.instance.data [index].GetId()}
		});
	}

	/// <summary>
	/// adSupported wins over accepted for the GoogleAnalyticsV4 action, so an ad-supported trial
	/// logs "Advert" whatever accepted is; the DraranorAppsFlyer map still adds exactly one of
	/// Accepted or Passed.
	/// </summary>
	public static void FreeTrial(int index, bool accepted, bool adSupported = false)
	{
		string id = VehicleInfoSet.instance.data [index].id;

		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("Trial", adSupported ? "Advert" : accepted ? "Accepted" : "Passed", id, 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("Trial", new Dictionary<string, object>{
			{"vehicleId", id},
			{"adSupported", adSupported},
			{"accepted", accepted},
		});
		
		Dictionary<string, string> eventValues = new Dictionary<string, string> ();
		eventValues.Add ("AdSupported", adSupported ? "true" : "false");
		if (accepted) {
			eventValues.Add ("Accepted", "true");
		} else {
			eventValues.Add ("Passed", "true");
		}
		eventValues.Add ("vehicleId", VehicleInfoSet.instance.data [index].id);
		DraranorAppsFlyer.Event("Trial", eventValues );
	}

	/// <summary>
	/// Each of GameNameStr and accepted reaches all three sinks; DraranorAppsFlyer marks the
	/// outcome by adding either an Accepted or a Declined key set to "true".
	/// </summary>
	public static void xPromoResponded(bool accepted, string GameNameStr)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("xPromo", GameNameStr, accepted ? "Accepted" : "Declined", 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("xPromo", new Dictionary<string, object>{
			{"game", GameNameStr},
            {"result", accepted ? "Accepted" : "Declined" }
        });
		
		Dictionary<string, string> eventValues = new Dictionary<string, string> ();
		eventValues.Add ("Game", GameNameStr);
		if (accepted) {
			eventValues.Add ("Accepted", "true");
		} else {
			eventValues.Add ("Declined", "true");
		}
		DraranorAppsFlyer.Event ("xPromo", eventValues );
	}
	
	/// <summary>
	/// The banner name is stored under the Unity key game and the DraranorAppsFlyer key Banner.
	/// </summary>
	public static void DraranorScreenBanner(string bannerName, bool accepted = true)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("DraranorScreenBanner", bannerName, accepted ? "Accepted" : "Declined", 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("DraranorScreenBanner", new Dictionary<string, object>{
			{"game", bannerName},
			{"result", accepted ? "Accepted" : "Declined" }
		});
		
		Dictionary<string, string> eventValues = new Dictionary<string, string> ();
		eventValues.Add ("Banner", bannerName);
		if (accepted) {
			eventValues.Add ("Accepted", "true");
		} else {
			eventValues.Add ("Declined", "true");
		}
		DraranorAppsFlyer.Event ("DraranorScreenBanner", eventValues );
	}
	
	/// <summary>
	/// DraranorAppsFlyer logs this under GameOverBanner, the same event name GameOverBanner uses,
	/// so only the absence of an Accepted or Declined key tells a display from a response.
	/// </summary>
	public static void GameOverBannerDisplayed(string bannerName)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("GameOverBanner_shown", bannerName, string.Empty, 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("GameOverBanner_shown", new Dictionary<string, object>{
			{"banner", bannerName},
		});
		
		var eventValues = new Dictionary<string, string> ();
		eventValues.Add ("Banner", bannerName);
		DraranorAppsFlyer.Event ("GameOverBanner", eventValues );
	}
	
	public static void GameOverBanner(string bannerName, bool accepted = true)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("GameOverBanner", bannerName, accepted ? "Accepted" : "Declined", 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("GameOverBanner", new Dictionary<string, object>{
			{"banner", bannerName},
			{"result", accepted ? "Accepted" : "Declined" }
		});
		
		var eventValues = new Dictionary<string, string> ();
		eventValues.Add ("Banner", bannerName);
		if (accepted) {
			eventValues.Add ("Accepted", "true");
		} else {
			eventValues.Add ("Declined", "true");
		}
		DraranorAppsFlyer.Event ("GameOverBanner", eventValues );
	}
	
	/// <summary>
	/// No name parameter; only the accepted/declined outcome is sent.
	/// </summary>
	public static void RevivePopup(bool accepted = true)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("RevivePopup", accepted ? "Accepted" : "Declined", string.Empty, 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("RevivePopup", new Dictionary<string, object>{
			{"result", accepted ? "Accepted" : "Declined" }
		});
		
		var eventValues = new Dictionary<string, string> ();
		if (accepted) {
			eventValues.Add ("Accepted", "true");
		} else {
			eventValues.Add ("Declined", "true");
		}
		DraranorAppsFlyer.Event ("RevivePopup", eventValues );
	}
	
	/// <summary>
	/// The offer name goes to Unity as offer and to DraranorAppsFlyer as Banner.
	/// </summary>
	public static void NotificationOffer(string bannerName, bool accepted = true)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("NotificationOffer", bannerName, accepted ? "Accepted" : "Declined", 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("NotificationOffer", new Dictionary<string, object>{
			{"offer", bannerName},
			{"result", accepted ? "Accepted" : "Declined" }
		});
		
		var eventValues = new Dictionary<string, string> ();
		eventValues.Add ("Banner", bannerName);
		if (accepted) {
			eventValues.Add ("Accepted", "true");
		} else {
			eventValues.Add ("Declined", "true");
		}
		DraranorAppsFlyer.Event ("NotificationOffer", eventValues );
	}
	

	/// <summary>
	/// DraranorAppsFlyer receives the event with an empty parameter map, so the new/reshare
	/// distinction reaches only the other two sinks.
	/// </summary>
	public static void SharedReplay(bool stored)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("ReplayShared", stored ? "reshare" : "new", string.Empty, 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("ReplayShared", new Dictionary<string, object>{
            {"type", stored ? "reshare" : "new"}
        });
		
		var eventValues = new Dictionary<string, string> ();
       
		DraranorAppsFlyer.Event ("ReplayShared", eventValues );
	}
    
	public static void ReplayChallenge(bool accepted, bool challenged = false)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			// With accepted true the label is "Challenged" or "Watched" depending on challenged;
			// with accepted false the label is empty and challenged is ignored.
			instance.LogEvent("ReplayChallenge", accepted ? "accepted" : "declined", accepted ? challenged ? "Challenged" : "Watched" : string.Empty, 0);
		}		
		// Folds the two flags into one value: accepted and challenged gives "Challenged", accepted
		// alone gives "Watched", not accepted gives "Rejected".
		UnityEngine.Analytics.Analytics.CustomEvent("ReplayChallenge", new Dictionary<string, object>{
			{"result", accepted ? challenged ? "Challenged" : "Watched" : "Rejected"}
        });
		
		var eventValues = new Dictionary<string, string> ();
	
		DraranorAppsFlyer.Event ("ReplayChallenge", eventValues );
	}
	
	/// <summary>
	/// This method and the following theme, milestone, powerup, menu and mission events go only to
	/// GoogleAnalyticsV4 and Unity, not DraranorAppsFlyer.
	/// </summary>
	public static void UnlockTheme(string themeID)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("UnlockTheme", themeID, string.Empty, 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("UnlockTheme", new Dictionary<string, object> {
			{"ID", themeID}
		});
	}

	public static void UnlockedAllVehiclesInTheme(string themeID)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("UnlockedAllVehicles", "Theme", themeID, 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("UnlockedAllVehicles", new Dictionary<string, object>{
			{"Theme", themeID}
		});
	}

	public static void UnlockedAllCostumesInTheme(string themeID)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("UnlockedAllCostumes", "Theme", themeID, 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("UnlockedAllCostumes", new Dictionary<string, object>{
			{"Theme", themeID}
		});
	}

	/// <summary>
	/// accepted reaches GoogleAnalyticsV4 as the label "Equipped" or empty, and Unity as a boolean
	/// under the key Equiped.
	/// </summary>
	public static void CompletedMapMilestone(string tag, bool accepted)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("CompletedMapMilestone", tag, accepted ? "Equipped" : string.Empty, 0);
		}		
		UnityEngine.Analytics.Analytics.CustomEvent("CompletedMapMilestone", new Dictionary<string, object>{
			{"Reward", tag},
			{"Equiped", accepted}
		});
	}

    public static void PowerupMenu(string usedPowerups)
    {
        GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
        if (instance != null)
        {
            instance.LogEvent("PowerupMenu", "Equipped", usedPowerups, 0);
        }
        UnityEngine.Analytics.Analytics.CustomEvent("PowerupMenu", new Dictionary<string, object>
        {
            {"Equipped", usedPowerups}
        });
    }

    public static void StartMenuButton(string location)
    {
        GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
        if (instance != null)
        {
            instance.LogEvent("StartMenuButton", location, string.Empty, 0);
        }
        UnityEngine.Analytics.Analytics.CustomEvent("StartMenuButton", new Dictionary<string, object>{
            {"location", location}
        });
    }
	
	/// <summary>
	/// These three mission events carry no data: empty action and label for GoogleAnalyticsV4 and a
	/// Unity event with no parameters.
	/// </summary>
	public static void RequestedNewMissions()
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("RequestedNewMissions", string.Empty, string.Empty, 0);
		}
		UnityEngine.Analytics.Analytics.CustomEvent("RequestedNewMissions");
	}
	
	public static void CompletedAssignedMissions()
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("CompletedAssignedMissions", string.Empty, string.Empty, 0);
		}
		UnityEngine.Analytics.Analytics.CustomEvent("CompletedAssignedMissions");
	}

	public static void ClaimedRewardForMissions()
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if(instance != null)
		{
			instance.LogEvent("ClaimedRewardForMissions", string.Empty, string.Empty, 0);
		}
		UnityEngine.Analytics.Analytics.CustomEvent("ClaimedRewardForMissions");
	}

	/// <summary>
	/// timeInSeconds becomes the GoogleAnalyticsV4 event value, and the action combines both
	/// strings, e.g. offer "A" with label "B" gives "A (B)".
	/// </summary>
	public static void PopupOfferDismissed(string offer, string label, bool accepted, int timeInSeconds)
	{
		GoogleAnalyticsV4 instance = GoogleAnalyticsV4.getInstance();
		if (instance != null)
		{
			instance.LogEvent ("PopupOfferDismissed", string.Format("{0} ({1})", offer, label), accepted ? "accepted" : "declined", timeInSeconds);
		}
		// offer_and_result joins offer and outcome with a double underscore, e.g. "A__declined",
		// giving Unity one field per offer/outcome pair.
		UnityEngine.Analytics.Analytics.CustomEvent ("PopupOfferDismissed", new Dictionary<string, object>
		{
			{"result", accepted ? "accepted" : "declined"},
			{"label", label},
			{"offer", offer},
			{"timeInSeconds", timeInSeconds},
			{"offer_and_result", (offer + "__" + (accepted ? "accepted" : "declined"))}
		});
	}
}
