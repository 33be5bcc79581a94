// Stand-in for the Unity engine: UI Graphic and MaskableGraphic (colour, raycast flag; draws nothing)
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class Graphic : UIBehaviour {
		Color m_Color = Color.white;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		public bool raycastTarget { get; set; } = true;
	}

	public abstract class MaskableGraphic : Graphic { }
}
