// Stand-in for the Unity engine: PlayerPrefs (JSON file PlayerPrefs.json in Application.persistentDataPath)
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		class Data {
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}
		static Data s_Data;
		/// <summary>
		/// Unity keeps PlayerPrefs in a platform store, such as the Windows registry or a plist
		/// file, rather than in a JSON file under persistentDataPath.
		/// </summary>
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Data D {
			get {
				if (s_Data != null) return s_Data;
				var path = FilePath;
				try { s_Data = File.Exists(path) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(path)) : null; } catch (JsonException) { }
				return s_Data ??= new Data();
			}
		}
		internal static void Reload() { s_Data = null; }

		public static int GetInt(string key, int defaultValue = 0) => D.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => D.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetInt(string key, int value) { Remove(key); D.ints[key] = value; }
		public static void SetString(string key, string value) { Remove(key); D.strings[key] = value ?? ""; }
		public static bool HasKey(string key) => D.ints.ContainsKey(key) || D.strings.ContainsKey(key);
		public static void DeleteKey(string key) => Remove(key);
		static void Remove(string key) { D.ints.Remove(key); D.strings.Remove(key); }
		public static void Save() {
			if (s_Data == null) return;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Data, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
