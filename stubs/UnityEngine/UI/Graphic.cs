// Stand-in for the Unity engine: UI Graphic and MaskableGraphic (colour, material, raycast flag; draws nothing)
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class Graphic : UIBehaviour {
		Color m_Color = Color.white;
		Material m_Material;
		static Material s_DefaultMaterial;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		public virtual Material material {
			get => m_Material != null ? m_Material : s_DefaultMaterial ??= new Material(Shader.Find("UI/Default"));
			set => m_Material = value;
		}
		public bool raycastTarget { get; set; } = true;
	}

	public abstract class MaskableGraphic : Graphic { }
}
