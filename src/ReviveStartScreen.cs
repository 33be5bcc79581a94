using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD screen after a revive: time stands still for a short countdown, then the run goes on.
/// </summary>
public class ReviveStartScreen : MonoBehaviour {
	public static event Action onCompleted;

	public int countdown = 3;

	void OnEnable() {
		StartCoroutine(Count());
	}

	IEnumerator Count() {
		Text label = GetComponentInChildren<Text>(true);
		TimeScaleController.instance.Pause();
		for (int i = countdown; i > 0; i--) {
			if (label != null)
				label.text = i.ToString();
			yield return new WaitForSecondsRealtime(1f);
		}
		TimeScaleController.instance.UnPause();
		if (onCompleted != null)
			onCompleted();
		HUDManager.instance.GoToScreen(HUDManager.Screen.Game);
	}
}
