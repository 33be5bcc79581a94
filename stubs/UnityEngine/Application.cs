// Stand-in for the Unity engine: Application, Screen, SystemInfo, QualitySettings
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public static class Application {
		static string s_DataPath;
		internal static void SetDataPath(string dir) {
			s_DataPath = Path.GetFullPath(dir);
			Directory.CreateDirectory(s_DataPath);
			PlayerPrefs.Reload();
		}
		public static string persistentDataPath {
			get { if (s_DataPath == null) SetDataPath(Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent")); return s_DataPath; }
		}
		public static string temporaryCachePath { get { var p = persistentDataPath + "-cache"; Directory.CreateDirectory(p); return p; } }
		public static string version => "1.0";
		public static string identifier => "com.example.game";
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => true;
		public static int targetFrameRate { get; set; } = -1;
		public static void OpenURL(string url) {
			EngineHost.openUrlLog.Add(url);
			Console.Error.WriteLine("[Application] OpenURL " + url);
		}
		/// <summary>Sends OnApplicationQuit, saves PlayerPrefs and sets EngineHost.quitRequested.</summary>
		public static void Quit() {
			if (EngineHost.quitRequested) return;
			EngineHost.quitRequested = true;
			EngineHost.Quit();
		}
	}

	public static class Screen {
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		public static bool fullScreen { get; private set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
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
