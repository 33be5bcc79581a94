// Stand-in for the Unity engine: UI LayoutGroup (padding and alignment; children keep their own sizes)
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public abstract class LayoutGroup : UIBehaviour {
		protected RectOffset m_Padding = new RectOffset();
		public RectOffset padding { get => m_Padding; set => m_Padding = value; }
		public TextAnchor childAlignment { get; set; }

		protected RectTransform rectTransform => (RectTransform)transform;
		protected float AlignX => (int)childAlignment % 3 * 0.5f;
		protected float AlignY => (int)childAlignment / 3 * 0.5f;

		protected List<RectTransform> Children() {
			var list = new List<RectTransform>();
			foreach (Transform t in transform)
				if (t.gameObject.activeSelf && t is RectTransform r) list.Add(r);
			return list;
		}

		/// <summary>Places a child at an inset from this rect's left and top edges, anchored top-left as Unity does.</summary>
		protected static void Place(RectTransform c, float left, float top, Vector2 size) {
			c.anchorMin = c.anchorMax = new Vector2(0, 1);
			c.sizeDelta = size;
			c.anchoredPosition = new Vector2(left + size.x * c.pivot.x, -top - size.y * (1 - c.pivot.y));
		}

		internal abstract void Arrange();
	}
}
