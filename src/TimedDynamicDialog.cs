/*
 * Opens a dialog through the base Open and starts a real-time coroutine that presses button 0 once
 * the timeout passes.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>A DynamicDialog that reports 0 when nothing is pressed within the timeout (real time).</summary>
public class TimedDynamicDialog : DynamicDialog {
	public TimedDynamicDialog(Transform root) : base(root) {
	}

	public void Show(string title, string body, Sprite icon, bool flag, Action<int> onResult, float timeoutSeconds, params string[] buttons) {
		// Math.Max turns any negative index into 0, e.g. -1 reaches onResult as 0.
		Action<int> press = Open(title, body, icon, buttons, null, i => {
			if(onResult != null)
				onResult(Math.Max(i, 0));
		});
		Global.instance.StartCoroutine(TimeOut(press, timeoutSeconds));
	}

	IEnumerator TimeOut(Action<int> press, float seconds) {
		yield return new WaitForSecondsRealtime(seconds);
		press(0);
	}
}
