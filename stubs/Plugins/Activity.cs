// Stand-in for the Android binding of android.app.Activity: wraps UnityPlayer.currentActivity of the Java bridge emulation.
using UnityEngine;

namespace android.app {
	public class Activity {
		public static readonly Activity current = new Activity();

		AndroidJavaObject java {
			get {
				using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
					return player.GetStatic<AndroidJavaObject>("currentActivity");
				}
			}
		}

		public AndroidJavaObject getIntent() {
			return java.Call<AndroidJavaObject>("getIntent");
		}

		public string getCacheDir() {
			return Application.temporaryCachePath;
		}

		/// <summary>Host/test hook: Android hands the app a VIEW intent for this link (read on the next start or resume).</summary>
		public static void OpenWithLink(string uri) {
			current.java.Call("setIntent", new AndroidJavaObject("android.content.Intent", "android.intent.action.VIEW", uri));
		}
	}
}
