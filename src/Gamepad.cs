/*
 * Reads buttons and axes by passing each enum value's name to Unity's Input, so the input settings
 * must define those names. Any press or nonzero axis sets the shared usingGamepad flag, which
 * UsingGamepad clears on a touch or left click. The focus helpers go through the current
 * EventSystem and do nothing without one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>Game controller input through Unity's virtual buttons and axes, plus UI focus helpers.</summary>
public static class Gamepad {
	public enum Button { ACTION, BACK, MENU }
	public enum Axis { D_PAD_X, L_JOYSTICK_X, R_JOYSTICK_X, R_JOYSTICK_Y }

	public static bool bListenForDraranorSecretCode;
	static bool usingGamepad;

	public static bool GetButtonDown(Button button) {
		bool down = Input.GetButtonDown(button.ToString());
		usingGamepad |= down;
		return down;
	}

	public static float GetAxis(Axis axis) {
		float v = Input.GetAxis(axis.ToString());
		// Resting sticks read 0 and leave the flag as it was.
		usingGamepad |= v != 0;
		return v;
	}

	/// <summary>True after gamepad input until the next touch or mouse press.</summary>
	public static bool UsingGamepad() {
		if(Input.touchCount > 0 || Input.GetMouseButtonDown(0))
			usingGamepad = false;
		return usingGamepad;
	}

	public static void SetFirstButtonForNavigation(UnityEngine.UI.Button button) {
		if(EventSystem.current != null && button != null)
			EventSystem.current.SetSelectedGameObject(button.gameObject);
	}

	public static GameObject GetCurrentlySelected() {
		return EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
	}

	/// <summary>Links the active buttons left and right in array order.</summary>
	public static void LinkButtonsHorizontally(UnityEngine.UI.Button[] buttons) {
		List<UnityEngine.UI.Button> row = new List<UnityEngine.UI.Button>();
		foreach(UnityEngine.UI.Button b in buttons)
			if(b != null && b.gameObject.activeInHierarchy)
				row.Add(b);
		for(int i = 0; i < row.Count; i++) {
			Navigation nav = row[i].navigation;
			nav.mode = Navigation.Mode.Explicit;
			// The first and last buttons get null, so focus does not wrap; null and inactive
			// buttons are skipped, so their neighbours link across the gap.
			nav.selectOnLeft = i > 0 ? row[i - 1] : null;
			nav.selectOnRight = i + 1 < row.Count ? row[i + 1] : null;
			row[i].navigation = nav;
		}
	}
}
