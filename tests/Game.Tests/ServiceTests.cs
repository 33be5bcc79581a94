/*
 * Exercises the networked services against a LocalServer on the loopback address or against a
 * separately launched run. Fresh resets the engine onto a new data folder. Fetch and Download
 * start an asynchronous call and pump frames with Host.RunUntil until its callback replaces a
 * sentinel. Md5 and Item build bundle list entries that match cached file names, while Errors and
 * Reported pull logged lines out of Console.Error.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Config, downloads, bundles, deep links, analytics, achievements and replay entries.</summary>
[Collection("Engine")]
public class ServiceTests
{
	[Fact]
	public void BootFailsOverToTheNoConfigAnswers() {
		StartRun run = StartRun.Run(StartRun.NewDataFolder(), "wait 5", "screen", "quit");
		Assert.Contains("[DraranorHttp] GET https://config.example/faily-rider/master.json", run.errors);
		// The negative lookahead accepts any result after the colon except one starting with ok.
		Assert.Matches(@"\[DraranorHttp\] https://config.example/faily-rider/master.json: (?!ok)", run.errors);
		// No config: no bundle list is asked for, and the splash still hands over (no bundles).
		Assert.DoesNotContain("android.json", run.errors);
		Assert.Contains("scene 2", run.output);
		Assert.Contains("[UnityAnalytics] CustomEvent Startup", run.errors);
		Assert.DoesNotContain("[Exception]", run.errors);
	}

	[Fact]
	public void LinkRunsItsHandlerOnce() {
		StartRun run = StartRun.Run(StartRun.NewDataFolder(), "wait 5", "link failyrider://facebook/news", "wait 1",
			"background", "foreground", "wait 1", "link other://facebook/x", "wait 1", "link failyrider://nobody/x", "wait 1", "quit");
		// Only the first link opens a URL: the background and foreground after it must not repeat
		// it, and a foreign scheme or an unregistered host opens nothing.
		Assert.Equal(new[] { "https://social.example/studio-page/news" },
			Regex.Matches(run.errors, @"\[Application\] OpenURL (\S+)").Select(m => m.Groups[1].Value));
		Assert.DoesNotContain("[Exception]", run.errors);
	}

	[Fact]
	public void DownloadIsCachedAndServedWhenTheServerIsGone() {
		Fresh();
		DownloadCache cache = new DownloadCache("dl", false, -1, true);
		string uri;
		using (LocalServer server = new LocalServer()) {
			server.files["news"] = "fresh news";
			uri = server.root + "news";
			Assert.Equal("fresh news", Fetch(cache, "news", uri));
		}
		// The server is disposed by now, so this answer comes from the cache, while a key never
		// fetched gives null.
		Assert.Equal("fresh news", Fetch(cache, "news", uri));
		Assert.Null(Fetch(cache, "other", uri));
		string cached = "-";
		cache.FetchCachedText("news", t => cached = t);
		Assert.Equal("fresh news", cached);
		// The cached entry expires about an hour after the fetch; caches made with other
		// constructor arguments over the same name report no info for it.
		Assert.InRange(cache.GetFileInfo("news", true).expiry, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));
		Assert.Null(new DownloadCache("dl", false, 0, true).GetFileInfo("news", true));
		Assert.Null(new DownloadCache("dl", true, -1, true).GetFileInfo("news", false));
	}

	[Fact]
	public void UnsignedConfigIsRefusedAndCallersGetTheirNoConfigAnswers() {
		Fresh();
		// Clears the static config cache by reflection so a config kept from an earlier test
		// cannot answer here.
		typeof(CloudConfig).GetField("configCache", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		using (LocalServer server = new LocalServer()) {
			server.files["master"] = "{\"bundleRoot\": \"" + server.root + "\", \"updateRequired\": \"" + server.root
				+ "update\", \"replaySubmit\": \"" + server.root + "submit\"}\nc2lnbmVkPw==";
			// The config cache holds the server's master, as a fetch of it leaves it.
			Assert.NotNull(Fetch(new DownloadCache("config", false, -1, true), "master", server.root + "master"));
			// The master's last line does not verify, so the config is invalid and every caller
			// below gets its no-config answer.
			Assert.False(new CloudConfig(server.files["master"]).valid);
			bool? update = null, submit = null;
			string root = "-", list = "-", fetchUri = "-";
			CloudConfig.CheckUpdateRequired(b => update = b);
			CloudConfig.GetReplaySubmitAvailable(b => submit = b);
			CloudConfig.GetBundleConfig((r, j) => { root = r; list = j; });
			CloudConfig.GetReplayFetchUri("r1", u => fetchUri = u);
			Host.RunUntil(() => update != null && submit != null && list != "-" && fetchUri != "-", 30);
			Assert.False(update.Value);
			Assert.False(submit.Value);
			Assert.Null(root);
			Assert.Null(list);
			Assert.Null(fetchUri);
			// Only the master was requested; none of the URLs inside the unverified config were
			// followed.
			Assert.Equal(new[] { "master" }, server.asked);
		}
		foreach (string text in new[] { null, "", "{}", "{}\n!not base64!" })
			Assert.Null(DraranorKey.GetVerifiedString(text));
		// Remote settings: an absent key gives the caller's default; Setup hands updates to onRefresh.
		Assert.Equal(3, AdConfiguration.maximumGames);
		int refreshed = 0;
		CloudSettings.onRefresh = () => refreshed++;
		// Setup must come before the reflected call below raises the Updated event: with no
		// subscriber the field holds null and DynamicInvoke would throw. onRefresh is cleared
		// afterwards so later tests are not counted.
		CloudSettings.Setup();
		((Delegate)typeof(RemoteSettings).GetField("Updated", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).DynamicInvoke();
		CloudSettings.onRefresh = null;
		Assert.True(refreshed > 0);
	}

	[Fact]
	public void BundlesNotYetCachedAreDownloadedAndAbortStopsOne() {
		Fresh();
		using (LocalServer server = new LocalServer()) {
			server.files["b/android/cars"] = "cars bundle";
			server.files["b/android/roads"] = "roads bundle";
			server.files["b/android/bad"] = "tampered";
			server.files["list"] = "{\"items\": [" + Item("android/cars", "cars bundle") + ", " + Item("android/roads", "roads bundle") + "]}";
			string dir = BundleCache.GetParentDirectory() + "/bundles/";
			Directory.CreateDirectory(dir);
			// Places the cars bundle under its MD5 name beforehand, so the scan treats it as
			// cached and the remaining size counts only roads: 12 characters.
			File.WriteAllText(dir + Md5("cars bundle"), "cars bundle");

			BundleCache cache = new BundleCache("bundles");
			cache.SetConfig(Fetch(new DownloadCache("dl", false, -1, true), "list", server.root + "list"), server.root + "b/");
			cache.Scan();
			Assert.Equal("roads bundle".Length, cache.GetRemainingDownloadSize());
			Assert.True(Download(cache));
			Assert.True(cache.IsReady());
			// With nothing left to fetch the caller still hears back.
			Assert.True(Download(cache));
			// The cached bundle was never requested from the server.
			Assert.DoesNotContain("b/android/cars", server.asked);
			Assert.NotNull(cache.LoadBundleSync("cars"));
			Assert.Equal("roads bundle", Encoding.UTF8.GetString(cache.LoadDataSync("android/roads")));

			BundleCache bad = new BundleCache("bad");
			bad.SetConfig("{\"items\": [" + Item("android/bad", "original") + "]}", server.root + "b/");
			// The list's MD5 is of different content than the server sends, so the download
			// reports false and the cache stays not ready.
			Assert.False(Download(bad));
			Assert.False(bad.IsReady());

			// The server never answers this one: Abort stops it and the caller hears false.
			BundleCache slow = new BundleCache("slow");
			slow.SetConfig("{\"items\": [" + Item("android/slow", "slow bundle") + "]}", server.root + "b/");
			bool? done = null;
			slow.DownloadAll(ok => done = ok);
			// The slow path is not among the server's files, so its request hangs; waiting until
			// the server has logged it makes sure the pause hits a download in flight.
			Host.RunUntil(() => server.asked.Contains("b/android/slow"), 15);
			slow.PauseDownload();
			Host.RunUntil(() => done != null, 15);
			Assert.False(done.Value);
			Assert.False(slow.IsReady());
		}
	}

	/// <summary>
	/// Handlers stay registered across tests in this process, so the "registered" marker keeps the
	/// probe handler from being added twice, and RemoveAll clears only earlier results.
	/// </summary>
	static readonly List<string> links = new List<string>();

	[Fact]
	public void LinkHandlerGetsThePathAndTheQueryPairs() {
		Host.Boot();
		if (!links.Contains("registered")) {
			DeepLinks.RegisterDeeplinkHandler("probe", (path, args) =>
				links.Add(path + " " + (args == null ? "null" : string.Join(",", args.Select(a => a.Key + "=" + a.Value)))));
			links.Add("registered");
		}
		links.RemoveAll(l => l != "registered");
		// A query with no "=" reaches the handler as null pairs; each link is followed by a pause,
		// a resume and two frames before the list is read.
		foreach (string link in new[] { "failyrider://probe/a/b?x=1&y=2", "failyrider://probe/c?odd" }) {
			android.app.Activity.OpenWithLink(link);
			EngineHost.SetApplicationPaused(true);
			EngineHost.SetApplicationPaused(false);
			EngineHost.Step();
			EngineHost.Step();
		}
		Assert.Equal(new[] { "registered", "a/b x=1,y=2", "c null" }, links);
	}

	[Fact]
	public void AnalyticsCallsAndScreensOpenedReachTheStandIns() {
		Host.Boot();
		Thread.Sleep(300);
		Analytics.OpenScreen("Tests");
		WorldMap map = GameManager.instance.worldMap;
		string lines = Errors(() => {
			Analytics.AdvertisingEvent("Home_Screen", "shown");
			Thread.Sleep(300);
			map.OpenMap();
			Thread.Sleep(300);
			map.transform.Find("Canvas/Back").GetComponent<Button>().Press();
			// Time in the background is not time on a screen: nothing is logged for this change.
			EngineHost.SetApplicationPaused(true);
			Thread.Sleep(300);
			EngineHost.SetApplicationPaused(false);
			map.OpenMap();
		});
		Assert.Contains("[GoogleAnalyticsV4] event Ad / Home_Screen / shown = 0", lines);
		Assert.Contains("[UnityAnalytics] CustomEvent Ad {zone=Home_Screen, result=shown}", lines);
		Assert.Contains("[DraranorAppsFlyer] Ad zone=Home_Screen, result=shown", lines);
		// The 300 ms sleeps keep each screen's time under a second, so it logs as 0; opening the
		// map and pressing Back give the two lines.
		Assert.Equal(2, Regex.Matches(lines, @"\[GoogleAnalyticsV4\] event Screen / timeSpent / 0 seconds").Count);
		Assert.Equal(2, Regex.Matches(lines, @"\[UnityAnalytics\] CustomEvent Screen \{timeSpent=0\}").Count);
	}

	[Fact]
	public void AchievementsReportOnlyWhatChanged() {
		Host.Boot();
		Achievements.Reset();
		string first = Errors(GameData.ApplyAchievements);
		string again = Errors(GameData.ApplyAchievements);
		GameData.SetVehicleUnlocked(5);
		string more = Errors(GameData.ApplyAchievements);
		Assert.Equal(new[] { "gpgs.vehicles.10", "gpgs.costumes.20" }, Reported(first));
		Assert.Contains("not signed in", first);
		Assert.Empty(Reported(again));
		Assert.Equal(new[] { "gpgs.vehicles.10" }, Reported(more));
		// A rise stays due for the report even if set again before it.
		Achievements.SetProgress("best.500", true);
		Achievements.SetProgress("best.500", true);
		Assert.Equal(new[] { "gpgs.best.500" }, Reported(Errors(Achievements.ReportAll)));
		Assert.True(Achievements.GetProgress("vehicles.10") > 0.1f);
		Assert.Contains("[Social] LoadAchievements", Errors(Achievements.Refresh));
		// Refresh loads the achievements again and resets the local progress to 0.
		Assert.Equal(0f, Achievements.GetProgress("vehicles.10"));
	}

	[Fact]
	public void ReplayEntryFromServerJson() {
		var entry = (Dictionary<string, object>)MiniJSON.Json.Deserialize("{\"_id\": \"r1\", \"data\": \"https://replays.example/r1\", "
			+ "\"user\": {\"name\": \"Ann\"}, \"score\": 1234567, \"theme\": 1, \"vehicle\": 2, \"driver\": 1, \"costume\": 3}");
		ReplayMetaData meta = new ReplayMetaData();
		meta.Parse(0, entry);
		// Score 1234567 shows as 1234m, position 0 as rank "1.", and theme 1 as "Theme 2".
		Assert.Equal(new object[] { "r1", "https://replays.example/r1", "Ann", "1234m", "1.", "Vehicle 2", "Costume 3", 1, "Theme 2" },
			new object[] { meta.id, meta.dataURL, meta.GetName(), meta.GetDistance(), meta.GetRank(), meta.GetVehicle(), meta.GetCostume(), meta.GetDriver(), meta.GetTheme() });
		entry["theme"] = -1L;
		entry.Remove("user");
		meta = new ReplayMetaData();
		meta.ParseMeta(entry);
		// A theme of -1 shows as Random, and without a user or a position the name is null and the
		// rank empty.
		Assert.Equal(new object[] { null, "", "Random" }, new object[] { meta.GetName(), meta.GetRank(), meta.GetTheme() });
	}

	static void Fresh() {
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(StartRun.NewDataFolder());
	}

	static string Fetch(DownloadCache cache, string key, string uri) {
		// The "-" sentinel tells a pending fetch apart from one that answered null.
		string text = "-";
		cache.FetchText(key, uri, t => text = t);
		Host.RunUntil(() => text != "-", 15);
		return text;
	}

	static bool Download(BundleCache cache) {
		bool? done = null;
		cache.DownloadAll(ok => done = ok);
		Host.RunUntil(() => done != null, 15);
		// done.Value throws InvalidOperationException if the callback has not come before the
		// bound.
		return done.Value;
	}

	static string Md5(string text) {
		// Lowercase hex of the UTF-8 MD5, the form used both for cached file names and in list
		// entries.
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	static string Item(string name, string content) {
		// Size is the character count, equal to the byte count for the ASCII content used here;
		// the JSON is joined without escaping, so names must not contain quotes.
		return "{\"name\": \"" + name + "\", \"size\": " + content.Length + ", \"md5\": \"" + Md5(content) + "\"}";
	}

	static string[] Reported(string lines) {
		return Regex.Matches(lines, @"ReportProgress (\S+)").Select(m => m.Groups[1].Value).ToArray();
	}

	static string Errors(Action run) {
		TextWriter old = Console.Error;
		StringWriter lines = new StringWriter();
		Console.SetError(lines);
		try {
			run();
		}
		finally {
			Console.SetError(old);
		}
		return lines.ToString();
	}

	/// <summary>HTTP on 127.0.0.1 (a free port): answers the paths it holds (as application/octet-stream), never the others; logs each path asked.</summary>
	sealed class LocalServer : IDisposable
	{
		public readonly Dictionary<string, string> files = new Dictionary<string, string>();
		public readonly ConcurrentQueue<string> asked = new ConcurrentQueue<string>();
		public readonly string root;
		readonly HttpListener listener = new HttpListener();

		public LocalServer() {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			// Binding a TcpListener to port 0 lets the system pick a free port; the probe is
			// stopped so the HttpListener can take that port.
			root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener.Prefixes.Add(root);
			listener.Start();
			Task.Run(async () => {
				while (true) {
					HttpListenerContext c = await listener.GetContextAsync();
					// The leading slash is dropped, so paths are matched as keys like
					// "b/android/cars".
					string path = c.Request.Url.AbsolutePath.Substring(1);
					asked.Enqueue(path);
					// Requests for unknown paths are never closed, which keeps the client waiting
					// as the slow bundle case needs.
					if (files.TryGetValue(path, out string text)) {
						c.Response.ContentType = "application/octet-stream";
						c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(text));
						c.Response.Close();
					}
				}
			});
		}

		public void Dispose() {
			// Closing the listener makes the pending wait fail, which ends the background loop.
			listener.Close();
		}
	}
}
