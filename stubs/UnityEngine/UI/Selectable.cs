// Stand-in for the Unity engine: UI Selectable (interactable flag, parent CanvasGroups, navigation, selection)
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Selectable : UIBehaviour {
		Navigation m_Navigation = Navigation.defaultNavigation;
		bool m_Interactable = true;

		public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }

		/// <summary>False when this or an enabled parent CanvasGroup (up to one that ignores its parents) is not interactable.</summary>
		public virtual bool IsInteractable() {
			if (!m_Interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>()) {
					if (!g.enabled) continue;
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}
	}
}
