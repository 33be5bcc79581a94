// Stand-in for the Unity engine: Application, Screen, SystemInfo, QualitySettings
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine {
	public enum RuntimePlatform { Android = 11 }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, LandscapeLeft = 3, AutoRotation = 5 }

	public static class Application {
		static string s_DataPath;
		internal static void SetDataPath(string dir) {
			s_DataPath = Path.GetFullPath(dir);
			Directory.CreateDirectory(s_DataPath);
			PlayerPrefs.Reload();
		}
		public static string persistentDataPath {
			// Unity's path is the app's device folder; here a temp folder is used until
			// SetDataPath, which also reloads PlayerPrefs.
			get { if (s_DataPath == null) SetDataPath(Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent")); return s_DataPath; }
		}
		public static string temporaryCachePath { get { var p = persistentDataPath + "-cache"; Directory.CreateDirectory(p); return p; } }
		public static string version => "1.0";
		public static string identifier => "com.example.game";
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
		public static void OpenURL(string url) {
			EngineHost.openUrlLog.Add(url);
			Console.Error.WriteLine("[Application] OpenURL " + url);
		}
	}

	public static class Screen {
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		/// <summary>
		/// Only records the size; nothing resizes and fullscreen is ignored.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
		internal static void Reset() => SetResolution(1080, 1920, true);
	}

	public static class SystemInfo {
		public static int systemMemorySize => 2048;
		/// <summary>Stable per persistent data folder.</summary>
		public static string deviceUniqueIdentifier {
			get {
				using var md5 = MD5.Create();
				return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(Application.persistentDataPath))).ToLowerInvariant();
			}
		}
	}

	public static class QualitySettings {
		public static float shadowDistance { get; set; } = 40f;
	}
}
