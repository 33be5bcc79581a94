using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>Strings from Resources/Translation.json (one flat object); a missing key returns the key.</summary>
public static class Translation {

	const string PREFIX = "t9n:";
	static Dictionary<string, object> table;

	public static string Get(string key) {
		if (table == null)
			table = Json.Deserialize(Resources.Load<TextAsset>("Translation").text) as Dictionary<string, object> ?? new Dictionary<string, object>();
		object text;
		return key != null && table.TryGetValue(key, out text) ? text as string : key;
	}

	public static string Format(string key, params object[] args) { return string.Format(Get(key), args); }

	/// <summary>Translates a "t9n:key" string; any other string is returned as it is.</summary>
	public static string Str(string s) { return s != null && s.StartsWith(PREFIX) ? Get(s.Substring(PREFIX.Length)) : s; }
}
