// Stand-in for the Unity engine: UI Button (state only; Press is what a click does)
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Button : Selectable {
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		/// <summary>A click or submit: invokes onClick if the button is active and interactable.</summary>
		public void Press() {
			if (isActiveAndEnabled && IsInteractable()) m_OnClick.Invoke();
		}
	}
}
