/*
 * Counts enabled popups in a static counter that anInstanceIsActive reads. Every button press and
 * Dismiss go through Close, which hides the popup and then passes the result to the callback given
 * to Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup GameObject; its child Buttons in order report 1, 2, … and hide it, Dismiss reports 0.
/// </summary>
public class PopupDialog : MonoBehaviour {
	static int activeCount;

	public static bool anInstanceIsActive {
		get { return activeCount > 0; }
	}

	Action<int> onResult;

	void Awake() {
		Button[] buttons = GetComponentsInChildren<Button>(true);
		for(int i = 0; i < buttons.Length; i++) {
			// Copied for each button so its listener keeps its own number. Inactive buttons are
			// included, in hierarchy order.
			int result = i + 1;
			buttons[i].onClick.AddListener(() => Close(result));
		}
	}

	void OnEnable() {
		activeCount++;
	}

	void OnDisable() {
		activeCount--;
	}

	public void Show() {
		Show(null);
	}

	public void Show(Action<int> onResult) {
		this.onResult = onResult;
		gameObject.SetActive(true);
	}

	public void Dismiss() {
		Close(0);
	}

	void Close(int result) {
		// The callback is cleared before hiding, so a callback that shows the popup again with a
		// new callback is not overwritten.
		Action<int> callback = onResult;
		onResult = null;
		gameObject.SetActive(false);
		if(callback != null)
			callback(result);
	}
}
