/*
 * Loads a signed JSON configuration and exposes its URLs through static callback methods.
 * GetCurrent is the entry point. It lazily creates the download cache and returns the in-memory
 * config while it is unexpired; otherwise it tries the cached master file, then downloads a fresh
 * copy. Other helpers wait on GetCurrent and then fill URL templates, check whether the app
 * version needs updating, or fetch a user id, a bundle list or shop data. The current config, user
 * id and cache are static and shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using MiniJSON;

public class CloudConfig
{
	public static void GetCurrent(Action<CloudConfig> callback)
	{
		if (configCache == null)
		{
			// Created here because the constructor reads the cache's file info, so GetCurrent must
			// run before any config is built.
			configCache = new DownloadCache(DOWNLOAD_CACHE_NAME, false, -1, true);
		}

		if (current != null)
		{
			if (!current.HasExpired()) callback(current);
			else Refresh(callback);
		}
		else
		{
			configCache.FetchCachedText(MASTER_CACHEFILE_NAME, txt => {
				if (txt != null)
				{
					CloudConfig config = new CloudConfig(txt);
					if (config.valid)
					{
						current = config;
						// The recursive call now finds current set and checks its expiry, so a
						// stale cached copy still leads to a refresh.
						GetCurrent(callback);
						return ;
					}
				}
				Refresh(callback);
			});
		}
	}

	private static void Refresh(Action<CloudConfig> callback)
	{
		string main_uri = DEFAULT_MAIN_URI;
		// A loaded config can redirect later downloads through its own uri field.
		if (current != null && current.uri != null) main_uri = current.uri;

		configCache.FetchText(MASTER_CACHEFILE_NAME, main_uri, txt => {
			if (txt != null)
			{
				CloudConfig config = new CloudConfig(txt);
				if (config.valid) current = config;
			}
			// Called even when the download fails or does not verify, passing the previous config
			// or null.
			callback(current);
		});
	}

	public static void CheckUpdateRequired(Action<bool> shouldUpdate)
	{
		GetCurrent(cfg => {
			if ( cfg == null || string.IsNullOrEmpty( cfg.updateRequiredUri ) )
			{
				shouldUpdate(false);
				return ;
			}

			// The literal "true" forces an update without any fetch; any other value is treated as
			// a URL.
			if ( cfg.updateRequiredUri == "true" )
			{
				shouldUpdate(true);
				return ;
			}

			configCache.FetchText( UPDATE_CACHEFILE_NAME, cfg.updateRequiredUri, txt =>
			{
				// no data, don't update
				if ( txt == null || txt == "false" )
				{
					shouldUpdate( false );
					return ;
				}

				if ( txt == "true" )
				{
					shouldUpdate( true );
					return ;
				}

				// The fetched text may be a JSON list of versions that need no update, matched
				// either bare or prefixed with the platform name. Example: for the list ["1.4",
				// "Android 1.5"], version 1.5 on Android matches the second entry and reports
				// false, while version 1.6 reports true. Text that is neither a list nor valid
				// JSON reports false.
				try
				{
					var requiresUpdateList = Json.Deserialize( txt ) as List<object>;
					if ( requiresUpdateList != null )
					{
						var versions = requiresUpdateList.ConvertAll( obj => obj.ToString() );
						if ( versions.Contains( Application.version ) )
							shouldUpdate( false );
						else
						if( versions.Contains( Application.platform + " " + Application.version ) )
							shouldUpdate( false );
						else
							shouldUpdate( true );

						return ;
					}
				}
				catch { }

				shouldUpdate( false );
			} );
		});
	}

	public static void GetReplaySubmitAvailable(Action<bool> canSubmit)
	{
		// Submission is on only when a submit URL exists and is not the literal "false".
		GetCurrent(cfg => canSubmit(cfg != null && !string.IsNullOrEmpty(cfg.replaySubmitUri) && cfg.replaySubmitUri != "false"));
	}
	public static void GetReplaySubmitUri(int length, byte[] md5_raw, Action<string> callback)
	{
		GetCurrent(cfg => {
			if (cfg == null)
			{
				callback(null);
			}
			else
			{
				// A user id is fetched only when the template contains ${user_id}.
				if (!cfg.replaySubmitRequiresUserId)
				{
					callback(cfg.GetReplaySubmitUri(null, length, md5_raw));
				}
				else
				{
					cfg.GetUserId(uid => {
						callback(cfg.GetReplaySubmitUri(uid, length, md5_raw));
					});
				}
			}
		});
	}
	public static void GetReplayFetchUri(string replay_id, Action<string> callback)
	{
		GetCurrent(cfg => {
			if (cfg == null)
			{
				callback(null);
			}
			else
			{
				if (!cfg.replayFetchRequiresUserId)
				{
					callback(cfg.GetReplayFetchUri(null, replay_id));
				}
				else
				{
					cfg.GetUserId(uid => {
						callback(cfg.GetReplayFetchUri(uid, replay_id));
					});
				}
			}
		});
	}
	public static string GetImageShareText()
	{
		// Synchronous, so it returns null until a config has loaded.
		return current == null ? null : current.imageShareText;
	}
	public static void GetBundleConfig(Action<string, string> callback)
	{
		GetCurrent(cfg => {
			if(cfg == null || string.IsNullOrEmpty(cfg.bundleRootUri))
			{
				callback(null, null);
			}
			else
			{
				// The root is joined directly to the file name, so it needs a trailing separator.
				string uri = cfg.bundleRootUri + "android.json";
				configCache.FetchText(BUNDLE_CACHEFILE_NAME, uri, txt => {
					// The bundle list is signature-checked the same way as the main config.
					callback(cfg.bundleRootUri, DraranorKey.GetVerifiedString(txt));
				});
			}
		});
	}




	private const string DEFAULT_MAIN_URI = "https://config.example/faily-rider/master.json";

	private const string DOWNLOAD_CACHE_NAME = "config";

	private const string MASTER_CACHEFILE_NAME = "master";
	private const string UPDATE_CACHEFILE_NAME = "update";
	private const string BUNDLE_CACHEFILE_NAME = "bundleList";
	private const string USER_CACHEFILE_NAME = "user_id";

	private const string PLATFORM = "android";

	private static CloudConfig current = null;
	private static string user_id = null;
	private static DownloadCache configCache = null;
	private static DownloadCache replayFilesCache = null;

	public readonly bool valid = false;
	public readonly string uri = null;
	public readonly string updateRequiredUri = null;
	public readonly string bundleRootUri = null;
	public readonly string replaySubmitUri = null;
	public readonly string replayFetchUri = null;
	public readonly bool replaySubmitRequiresUserId = false;
	public readonly bool replayFetchRequiresUserId = false;
	public readonly string userIdUri = null;
	public readonly string imageShareText = null;
	public readonly string loadingScreenConfigUri = null;
	public readonly string translationPatchConfigUri = null;
	public readonly string missionsConfigUri = null;
	public readonly string shopInfo = null;
	public readonly string xpromoconfigUri = null;
	public readonly string messagesFolderUri = null;

	private DateTime expiry;

	public CloudConfig(string txt)
	{
		// Unverified text leaves valid false and every field null.
		txt = DraranorKey.GetVerifiedString(txt);
		if (txt == null) return ;

		var cfgData = Json.Deserialize(txt) as Dictionary<string, object>;
		if (cfgData == null) return ;

		valid = true;

		object temp;
		if (cfgData.TryGetValue("uri", out temp)) uri = temp as string;
		if (cfgData.TryGetValue("updateRequired", out temp)) updateRequiredUri = temp as string;
		if (cfgData.TryGetValue("bundleRoot", out temp)) bundleRootUri = temp as string;
		if (cfgData.TryGetValue("replaySubmit", out temp)) replaySubmitUri = temp as string;
		// A "2" key is read after the older one, so it takes precedence when both exist.
		if (cfgData.TryGetValue("replaySubmit2", out temp)) replaySubmitUri = temp as string;
		if (cfgData.TryGetValue("replayFetch", out temp)) replayFetchUri = temp as string;
		if (cfgData.TryGetValue("replayFetch2", out temp)) replayFetchUri = temp as string;
		if (cfgData.TryGetValue("getUserId", out temp)) userIdUri = temp as string;
		if (cfgData.TryGetValue("imageShareText", out temp)) imageShareText = temp as string;
		if (cfgData.TryGetValue("loadingScreenConfig", out temp)) loadingScreenConfigUri = temp as string;
		if (cfgData.TryGetValue("translationPatchConfig", out temp)) translationPatchConfigUri = temp as string;
		if (cfgData.TryGetValue("missionsConfig", out temp)) missionsConfigUri = temp as string;
		if (cfgData.TryGetValue("shopInfo", out temp)) shopInfo = temp as string;
		if (cfgData.TryGetValue("xpromoconfig", out temp)) xpromoconfigUri = temp as string;
		if (cfgData.TryGetValue("messagesFolder", out temp)) messagesFolderUri = temp as string;

		// Example: a submit template ending in "?u=${user_id}" sets this flag, which makes the
		// static helpers fetch a user id first.
		replaySubmitRequiresUserId = replaySubmitUri != null && replaySubmitUri.Contains("${user_id}");
		replayFetchRequiresUserId = replayFetchUri != null && replayFetchUri.Contains("${user_id}");

		DownloadCache.CacheFileInfo fileInfo = configCache.GetFileInfo(MASTER_CACHEFILE_NAME, false);
		// Without cache info, expiry stays at its default minimum value, so HasExpired reports
		// true and the next GetCurrent refreshes.
		if (fileInfo != null) expiry = fileInfo.expiry;
	}

	private bool HasExpired()
	{
		return DateTime.UtcNow >= current.expiry;
	}

	private string GetReplaySubmitUri(string uid, int length, byte[] md5_raw)
	{
		if (replaySubmitUri == null) return null;

		// Example: with length 2048, ${length} becomes "2048", and a null uid fills ${user_id}
		// with nothing.
		string md5 = Base64Url.Encode(md5_raw);
		return replaySubmitUri
			.Replace("${user_id}", uid ?? string.Empty)
			.Replace("${length}", length.ToString())
			.Replace("${md5}", md5);
	}

	private string GetReplayFetchUri(string uid, string replay_id)
	{
		if (replayFetchUri == null) return null;

		return replayFetchUri
			.Replace("${user_id}", uid == null ? string.Empty : uid)
			.Replace("${replay_id}", replay_id);
	}

	public void GetUserId(Action<string> callback)
	{
		// Looks in memory first, then in the cached user-id file, then downloads from the template
		// with the device id and country code URL-escaped.
		if (!string.IsNullOrEmpty(user_id))
		{
			callback(user_id);
		}
		else
		{
			configCache.FetchCachedText(USER_CACHEFILE_NAME, txt => {
				if (txt != null)
				{
					user_id = txt;
					callback(user_id);
				}
				else if (string.IsNullOrEmpty(userIdUri))
				{
					callback(null);
				}
				else
				{
					string uri = userIdUri
						.Replace("${device_id}", UnityEngine.WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier))
						.Replace("${country_code}", UnityEngine.WWW.EscapeURL(DraranorLocale.GetCountryCode()));
					configCache.FetchText(USER_CACHEFILE_NAME, uri, txt2 => {
						// The download result is kept even when it is null, so a failed fetch
						// yields a null id.
						user_id = txt2;
						callback(user_id);
					});
					return;
				}
			});
		}
	}

	public void GetShopInfo(Action<string> callback)
	{
		GetCurrent(cfg => {

			if ( cfg == null || string.IsNullOrEmpty( cfg.shopInfo ) )
			{
				callback( null );
				return ;
			}

			configCache.FetchText("jsonTEST", cfg.shopInfo, txt =>
			{
				callback( txt );
			});

		});
	}
}
