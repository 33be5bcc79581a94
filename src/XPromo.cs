/*
 * Loads a cross-promotion once, when the singleton is created. The cloud config supplies the
 * config URL. The JSON response fills game, url and analyticsTag, and an optional image URL is
 * fetched into a centred sprite. available needs both game and url. loaded is set when the image
 * step ends, whether or not the image arrived, and stays false if the config request fails.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Cross-promotion of another game, read from the cloud config's xpromoconfig JSON:
/// { "game", "url", "analyticsTag", "image" (URL of the banner picture) }.
/// </summary>
public class XPromo {
	public static readonly XPromo instance = new XPromo();

	public bool loaded, available;
	public string game, url, analyticsTag;
	public Sprite xPromoSprite;

	XPromo() {
		CloudConfig.GetCurrent(cfg => {
			if (cfg != null && !string.IsNullOrEmpty(cfg.xpromoconfigUri)) {
				DraranorHttp.Request("GET", cfg.xpromoconfigUri).onResponse = OnConfig;
			}
		});
	}

	void OnConfig(DraranorHttp http) {
		Dictionary<string, object> data = http.errorMessage == null && http.text != null ? Json.Deserialize(http.text) as Dictionary<string, object> : null;
		if (data == null) {
			return;
		}
		game = Get(data, "game");
		url = Get(data, "url");
		analyticsTag = Get(data, "analyticsTag");
		available = !string.IsNullOrEmpty(game) && !string.IsNullOrEmpty(url);
		string image = Get(data, "image");
		if (string.IsNullOrEmpty(image)) {
			loaded = true;
			return;
		}
		DraranorHttp.Request("GET", image).onResponse = img => {
			// LoadImage replaces the initial 2×2 size with the decoded picture's size.
			Texture2D tex = new Texture2D(2, 2);
			if (img.errorMessage == null && img.bytes != null && tex.LoadImage(img.bytes)) {
				xPromoSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			}
			loaded = true;
		};
	}

	static string Get(Dictionary<string, object> data, string key) {
		object value;
		return data.TryGetValue(key, out value) ? value as string : null;
	}
}
