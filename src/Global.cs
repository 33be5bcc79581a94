using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Persistent object that hosts coroutines which must outlive screens and scenes.
/// </summary>
public class Global : MonoBehaviour {
	public static Global instance;
	public static string ResourceRoot = "Brakes";

	protected virtual void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// A resume may bring a new deep link with it.
	/// </summary>
	void OnApplicationPause(bool paused) {
		if (!paused)
			DeepLinks.ResumeApplication();
	}

	/// <summary>
	/// Waits for a YieldInstruction or CustomYieldInstruction, then runs the callback.
	/// </summary>
	public static void After(object wait, Action callback) {
		instance.StartCoroutine(AfterRoutine(wait, callback));
	}

	static IEnumerator AfterRoutine(object wait, Action callback) {
		yield return wait;
		callback();
	}

	public static void GoToStore() {
		Application.OpenURL("market://details?id=" + Application.identifier);
	}
}
