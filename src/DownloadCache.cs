using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A named folder of downloaded texts, each valid for maxAge seconds after it was stored.
/// </summary>
public class DownloadCache {
	public class CacheFileInfo {
		public DateTime expiry;
	}

	const int DEFAULT_MAX_AGE = 3600;

	readonly string folder;
	readonly int maxAge;

	/// <param name="clear">Deletes what an earlier run stored.</param>
	/// <param name="maxAge">Seconds a stored text stays fresh; -1 for the default of one hour.</param>
	/// <param name="persistent">Keeps the folder in persistentDataPath instead of temporaryCachePath.</param>
	public DownloadCache(string name, bool clear, int maxAge, bool persistent) {
		folder = Path.Combine(persistent ? Application.persistentDataPath : Application.temporaryCachePath, name);
		this.maxAge = maxAge < 0 ? DEFAULT_MAX_AGE : maxAge;
		if (clear && Directory.Exists(folder)) {
			Directory.Delete(folder, true);
		}
	}

	string PathOf(string key) {
		return Path.Combine(folder, key);
	}

	/// <summary>
	/// Downloads uri and stores it under key; on failure gives the stored copy, or null.
	/// </summary>
	public void FetchText(string key, string uri, Action<string> cb) {
		DraranorHttp req;
		try {
			req = DraranorHttp.Request("GET", uri);
		}
		catch {
			FetchCachedText(key, cb);
			return;
		}
		req.onResponse = http => {
			string txt = http.errorMessage == null ? http.text : null;
			if (txt == null) {
				FetchCachedText(key, cb);
				return;
			}
			try {
				Directory.CreateDirectory(folder);
				File.WriteAllText(PathOf(key), txt);
			}
			catch {
			}
			cb(txt);
		};
	}

	/// <summary>
	/// The stored text, even when expired, or null.
	/// </summary>
	public void FetchCachedText(string key, Action<string> cb) {
		string txt = null;
		try {
			if (File.Exists(PathOf(key))) {
				txt = File.ReadAllText(PathOf(key));
			}
		}
		catch {
		}
		cb(txt);
	}

	/// <summary>
	/// Null when nothing is stored under key, or when onlyFresh and the entry has expired.
	/// </summary>
	public CacheFileInfo GetFileInfo(string key, bool onlyFresh) {
		if (!File.Exists(PathOf(key))) {
			return null;
		}
		CacheFileInfo info = new CacheFileInfo();
		info.expiry = File.GetLastWriteTimeUtc(PathOf(key)).AddSeconds(maxAge);
		return onlyFresh && info.expiry <= DateTime.UtcNow ? null : info;
	}
}
