using UnityEngine;

/// <summary>
/// Game-side Facebook wrapper.
/// </summary>
public static class Facebook {
	const string PAGE_URL = "https://social.example/studio-page/";

	/// <summary>
	/// The deep link facebook/&lt;path&gt; opens that path on the studio's page.
	/// </summary>
	public static void RegisterDeeplinkHandlers() {
		DeepLinks.RegisterDeeplinkHandler("facebook", (path, args) => Application.OpenURL(PAGE_URL + path));
	}
}
