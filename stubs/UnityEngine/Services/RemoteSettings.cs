// Stand-in for the Unity Remote Settings service: no key is ever present, so every getter gives its default
namespace UnityEngine {
	public static class RemoteSettings {
		public delegate void UpdatedEventHandler();
		public static event UpdatedEventHandler Updated;

		public static int GetInt(string key, int defaultValue = 0) { return defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return defaultValue; }
		public static bool GetBool(string key, bool defaultValue = false) { return defaultValue; }
	}
}
