// Stand-in for the maker's SDK locale helper: the country from the current culture's region.
using System;
using System.Globalization;

public static class DraranorLocale {
	/// <summary>ISO country code, never null ("US" when the culture names no region).</summary>
	public static string GetCountryCode() {
		try {
			string code = new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
			if (code.Length == 2 && code != "IV") {
				return code;
			}
		} catch (ArgumentException) {
		}
		return "US";
	}
}
