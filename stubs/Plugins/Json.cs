// Stand-in for the MiniJSON plugin: parses JSON text into Dictionary/List/string/long/double/bool with System.Text.Json.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON {
	/// <summary>
	/// A number fitting a long comes back as long, otherwise as double: 3 gives 3L, 3.5 gives 3.5.
	/// </summary>
	public static class Json {
		/// <summary>Null for null or invalid input.</summary>
		public static object Deserialize(string json) {
			if (json == null) {
				return null;
			}
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) {
					return Convert(doc.RootElement);
				}
			} catch (Exception) {
				return null;
			}
		}

		static object Convert(JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) {
					dict[p.Name] = Convert(p.Value);
				}
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement i in e.EnumerateArray()) {
					list.Add(Convert(i));
				}
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}
	}
}
