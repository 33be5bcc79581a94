/*
 * Reads the launching Android intent's data URI at most once per resume and dispatches it by host
 * to a registered handler. The path and the parsed query arguments go with it. A timestamp stored
 * on the intent keeps the same intent from being handled again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DeepLinks 
{
	private static bool bWaitingToCheckForDeeplinks = true;
	public static string deeplinkProtocol = null;
	
	public static void ResumeApplication() {
		bWaitingToCheckForDeeplinks = true;
    }
	
	private static float lastDeeplinkTimestamp = -1f;
	public static void DoDeepPendingDeeplinks() {
		if (!bWaitingToCheckForDeeplinks) {
			return;
		}
		bWaitingToCheckForDeeplinks = false;
		var deeplink = string.Empty;
		var currentIntent = android.app.Activity.current.getIntent();
		deeplink = currentIntent.Call<string>("getDataString");
		// Intent.getExtras returns null when there are no extras, so adding a dummy extra ensures
		// a Bundle exists.
		currentIntent.Call<AndroidJavaObject>("putExtra", "DUMMY_VALUE", string.Empty);
		var _bundle = new android.os.Bundle(currentIntent.Call<AndroidJavaObject>("getExtras"));
		if (_bundle.containsKey("KEY_TIMESTAMP")) {
			float _timestamp = _bundle.getFloat("KEY_TIMESTAMP");
			// A stamp written on an earlier pass is never above lastDeeplinkTimestamp, so a reused
			// intent is skipped.
			if (_timestamp <= lastDeeplinkTimestamp) {
				return;
			}
		}
		lastDeeplinkTimestamp = Time.time;
		currentIntent.Call<AndroidJavaObject>("putExtra", "KEY_TIMESTAMP", lastDeeplinkTimestamp);
		if (string.IsNullOrEmpty(deeplink)) {
			return;
		}
		
		try {
			var uri = new Uri(deeplink);
			if (uri.Scheme != deeplinkProtocol) {
				return;
			}
			var queryArguments = string.IsNullOrEmpty(uri.Query) ? null : GetQueryArguments(uri.Query.Substring(1)); // Trim off the ? on the beginning.
			ExecuteDeeplink(uri.Host, uri.AbsolutePath.Substring(1), queryArguments);
		} catch (UriFormatException) {
		}
	}

	private static Dictionary<string, System.Action<string, Dictionary<string, object>>> registeredDeeplinkTypes = new Dictionary<string, System.Action<string, Dictionary<string, object>>>();
	private static Dictionary<string, object> GetQueryArguments(string query) {
		var queryDictionary = new Dictionary<string, object>();
		char[] delimiters = { '=', '&', ';' };
		var queryPieces = query.Split(delimiters);
		// An odd piece count, as in "a=1&b" (3 pieces), rejects the whole query. All values stay
		// strings.
		if (queryPieces.Length % 2 != 0) {
			return null;
		}
		for (var i = 0; i < queryPieces.Length; i += 2) {
			// A repeated key keeps its last value.
			queryDictionary[queryPieces[i]] = queryPieces[i + 1];
		}
		return queryDictionary;
	}
	
	public static void ExecuteDeeplink(string command, string pathname = "", Dictionary<string, object> queryArguments = null) {
		if (!registeredDeeplinkTypes.ContainsKey(command)) {
			return;
		}
		registeredDeeplinkTypes[command](pathname, queryArguments);
	}
	
	public static void RegisterDeeplinkHandler(string command, System.Action<string, Dictionary<string, object>> handler) {
		// Add throws ArgumentException if the command is already registered.
		registeredDeeplinkTypes.Add(command, handler);
	}
	
}
