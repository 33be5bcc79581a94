/*
 * Wraps Unity's RemoteSettings: Setup forwards each Updated event to onRefresh, and the getters
 * return the given default when a key is missing.
 */
using UnityEngine;

public class CloudSettings
{
	public static System.Action onRefresh;
	
	public static void Refresh() {
	}
	
	public static void Setup() {
		// Calling Setup twice subscribes twice, so onRefresh would run twice per update.
		RemoteSettings.Updated += HandleRemoteUpdate;
    }
	
	private static void HandleRemoteUpdate() {
		if (onRefresh != null) {
			onRefresh();
		}
    }
	
	public static int GetInt(string key, int defaultValue) {
		return RemoteSettings.GetInt(key, defaultValue);
	}
	
	public static float GetFloat(string key, float defaultValue) {
		return RemoteSettings.GetFloat(key, defaultValue);
	}
	
	public static string GetString(string key, string defaultValue) {
		return RemoteSettings.GetString(key, defaultValue);
	}
	
	public static bool GetBoolean(string key, bool defaultValue) {
		return RemoteSettings.GetBool(key, defaultValue);
	}
	
}
