// Stand-in for the maker's AppsFlyer wrapper: events are written to standard error.
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Nothing reaches AppsFlyer; null values log the event name alone.
/// </summary>
public static class DraranorAppsFlyer {
	public static void Event(string eventName, Dictionary<string, string> values) {
		string args = values == null ? "" : string.Join(", ", values.Select(kv => kv.Key + "=" + kv.Value));
		Console.Error.WriteLine("[DraranorAppsFlyer] " + eventName + (args.Length > 0 ? " " + args : ""));
	}

	public static void PurchaseEvent(string productId, string currency, string revenue, string quantity) {
		Console.Error.WriteLine("[DraranorAppsFlyer] af_purchase " + productId + " " + revenue + " " + currency + " x" + quantity);
	}
}
