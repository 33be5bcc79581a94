using System;
using System.Collections;

/// <summary>
/// Keeps the content bundles listed by the signed bundle config on disk.
/// </summary>
public static class BrakesBundleManager {
	static BundleCache cache;
	static bool noBundles;

	public static bool IsReady() {
		return noBundles || (cache != null && cache.IsReady());
	}

	/// <summary>
	/// Finishes when the bundles are usable, or when fetching them has failed.
	/// </summary>
	public static IEnumerator InitAsync() {
		if (IsReady()) {
			yield break;
		}
		bool got = false;
		string root = null, json = null;
		CloudConfig.GetBundleConfig((r, j) => { root = r; json = j; got = true; });
		while (!got) {
			yield return null;
		}
		if (json == null) {
			noBundles = true;
			yield break;
		}
		bool finished = false;
		if (StartDownload(json, root, ok => finished = true)) {
			while (!finished) {
				yield return null;
			}
		}
	}

	static bool StartDownload(string json, string root, Action<bool> onDone) {
		try {
			cache = new BundleCache("bundles");
			cache.SetConfig(json, root);
			cache.Scan();
			if (cache.IsReady()) {
				return false;
			}
			cache.DownloadAll(onDone);
			return true;
		}
		catch {
			return false;
		}
	}
}
