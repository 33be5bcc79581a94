using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Theme skyboxes: the material of theme n is Resources "Brakes/Skyboxes/&lt;n&gt;". Theme -1 means the current theme.
/// </summary>
public static class SkyboxRenderer {
	static Dictionary<int, Material> loaded = new Dictionary<int, Material>();

	static int Resolve(int theme) {
		return theme < 0 ? ThemeInfo.currentIndex : theme;
	}

	static string PathOf(int theme) {
		return Global.ResourceRoot + "/Skyboxes/" + theme;
	}

	public static void ApplySkybox(int theme) {
		theme = Resolve(theme);
		Material m;
		if (!loaded.TryGetValue(theme, out m) || m == null)
			loaded[theme] = m = Resources.Load<Material>(PathOf(theme));
		RenderSettings.skybox = m;
	}

	public static void Unload(int theme) {
		loaded.Remove(Resolve(theme));
	}

	/// <summary>Loads a theme's skybox (in the background when async) and always calls onLoaded once done.</summary>
	public static void LoadFromResources(int theme, bool async, Action onLoaded) {
		theme = Resolve(theme);
		if (loaded.ContainsKey(theme) || !async) {
			if (!loaded.ContainsKey(theme))
				loaded[theme] = Resources.Load<Material>(PathOf(theme));
			if (onLoaded != null)
				onLoaded();
			return;
		}
		ResourceRequest r = Resources.LoadAsync<Material>(PathOf(theme));
		r.completed += op => {
			loaded[theme] = r.asset as Material;
			if (onLoaded != null)
				onLoaded();
		};
	}
}
