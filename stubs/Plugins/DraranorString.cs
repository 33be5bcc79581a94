// Stand-in for the maker's SDK string helpers.
using System;

public static class DraranorString {
	/// <summary>Null-safe ordinal equality.</summary>
	public static bool Compare(string a, string b) {
		return string.Equals(a, b, StringComparison.Ordinal);
	}

	public static bool StartsWith(string s, string prefix) {
		return s != null && prefix != null && s.StartsWith(prefix, StringComparison.Ordinal);
	}
}
