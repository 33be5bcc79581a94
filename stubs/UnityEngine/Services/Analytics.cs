// Stand-in for the Unity Analytics service: each call writes one line to stderr
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics {
	public enum AnalyticsResult { Ok }

	public static class Analytics {
		static AnalyticsResult Log(string what) {
			Console.Error.WriteLine("[UnityAnalytics] " + what);
			// Never fails here; Unity can return other results.
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult CustomEvent(string customEventName) { return Log("CustomEvent " + customEventName); }

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
			return Log("CustomEvent " + customEventName + " {" + data + "}");
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) {
			// The receipt and signature are neither used nor written.
			return Log("Transaction " + productId + " " + amount + " " + currency);
		}

		public static AnalyticsResult FlushEvents() { return Log("FlushEvents"); }
	}
}
