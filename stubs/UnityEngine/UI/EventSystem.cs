// Stand-in for the Unity engine: EventSystem (current selection for gamepad navigation)
using System.Collections.Generic;

namespace UnityEngine.EventSystems {
	public class EventSystem : UIBehaviour {
		static readonly List<EventSystem> systems = new List<EventSystem>();

		public static EventSystem current {
			get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[0] : null; }
		}

		public GameObject currentSelectedGameObject { get; private set; }
		/// <summary>
		/// Only stores the object; Unity also sends deselect and select events.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

		void OnEnable() { systems.Add(this); }
		void OnDisable() { systems.Remove(this); }
	}
}
