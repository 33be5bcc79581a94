// Stand-in for the Google Analytics plugin: each hit is written to standard error.
using System;

/// <summary>
/// No hit is sent; Log calls count, and DispatchHits logs and zeroes the count.
/// </summary>
public class GoogleAnalyticsV4 {
	static GoogleAnalyticsV4 instance;
	int pendingHits;

	public static GoogleAnalyticsV4 getInstance() {
		return instance ?? (instance = new GoogleAnalyticsV4());
	}

	public void LogEvent(string category, string action, string label, long value) {
		Hit("event " + category + " / " + action + " / " + label + " = " + value);
	}

	public void LogSocial(string network, string action, string target) {
		Hit("social " + network + " / " + action + " / " + target);
	}

	public void LogException(string description, bool isFatal) {
		Hit((isFatal ? "fatal exception " : "exception ") + description);
	}

	public void DispatchHits() {
		Console.Error.WriteLine("[GoogleAnalyticsV4] dispatched " + pendingHits + " hits");
		pendingHits = 0;
	}

	void Hit(string text) {
		pendingHits++;
		Console.Error.WriteLine("[GoogleAnalyticsV4] " + text);
	}
}
