// Stand-in for the Unity Remote Settings service: no key is present unless a test sets one, so every getter gives its default
using System.Collections.Generic;

namespace UnityEngine {
	public static class RemoteSettings {
		public delegate void UpdatedEventHandler();
		public static event UpdatedEventHandler Updated;
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>Test hook: a remote value (null removes it).</summary>
		public static void SetForTest(string key, object value) { if (value == null) values.Remove(key); else values[key] = value; }
		static T Get<T>(string key, T defaultValue) { return values.TryGetValue(key, out object v) ? (T)v : defaultValue; }

		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static bool GetBool(string key, bool defaultValue) { return Get(key, defaultValue); }
	}
}
