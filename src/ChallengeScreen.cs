using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a replay challenge received through a link; Accept races its ghost in a new run.
/// </summary>
public class ChallengeScreen : MonoBehaviour {
	static BrakesReplay challenge;

	public bool active => gameObject.activeInHierarchy;

	void Awake() {
		transform.Find("Accept").GetComponent<Button>().onClick.AddListener(() => {
			Analytics.ReplayChallenge(true, true);
			StartScreen.quickRestart = true;
			GameManager.instance.Restart(true);
		});
		transform.Find("Close").GetComponent<Button>().onClick.AddListener(() => {
			Analytics.ReplayChallenge(false, true);
			gameObject.SetActive(false);
		});
	}

	void OnEnable() {
		transform.Find("Distance").GetComponent<Text>().text = challenge == null ? string.Empty : Mathf.FloorToInt(challenge.distance) + " m";
	}

	/// <summary>
	/// The deep link challenge/&lt;replay id&gt; downloads that replay, queues it as the next ghost
	/// and opens this screen on the menu.
	/// </summary>
	public static void RegisterDeeplinkHandlers() {
		DeepLinks.RegisterDeeplinkHandler("challenge", (path, args) => CloudConfig.GetReplayFetchUri(path, uri => {
			if (string.IsNullOrEmpty(uri)) {
				return;
			}
			DraranorHttp.Request("GET", uri).onResponse = http => {
				if (http.errorMessage != null || http.bytes == null) {
					return;
				}
				challenge = BrakesReplay.LoadFromMemory(http.bytes);
				if (challenge == null) {
					return;
				}
				BrakesReplayManager.ChallengeThisReplayNext(challenge);
				StartScreen menu = FindObjectOfType<StartScreen>();
				if (menu != null) {
					menu.challengeScreen.gameObject.SetActive(true);
				}
			};
		}));
	}

	/// <summary>
	/// Opens the Android share sheet with body (holding {0} for the link) and subject.
	/// </summary>
	public static void GenerateAndShareLink(string url, string subject, string body, Transform anchor, string extra) {
		using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent")) {
			intent.Call<AndroidJavaObject>("setAction", "android.intent.action.SEND");
			intent.Call<AndroidJavaObject>("setType", "text/plain");
			intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.SUBJECT", subject);
			intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", string.Format(body, url) + extra);
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
				player.GetStatic<AndroidJavaObject>("currentActivity").Call("startActivity", intent);
			}
		}
	}
}
