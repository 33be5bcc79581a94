// Stand-in for the Unity engine: UI Horizontal/VerticalLayoutGroup (children in a row or column)
namespace UnityEngine.UI {
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
		public float spacing { get; set; }

		/// <summary>
		/// Only moves children; Unity's childControl and childForceExpand settings can also resize
		/// them.
		/// </summary>
		protected void Arrange(int axis) {
			var cs = Children();
			Rect r = rectTransform.rect;
			Vector2 avail = r.size - new Vector2(padding.horizontal, padding.vertical), align = new Vector2(AlignX, AlignY);
			float total = spacing * (cs.Count - 1);
			foreach (RectTransform c in cs) total += c.rect.size[axis];
			float pos = (avail[axis] - total) * align[axis];
			foreach (RectTransform c in cs) {
				Vector2 s = c.rect.size, at = default;
				at[axis] = pos;
				at[1 - axis] = (avail[1 - axis] - s[1 - axis]) * align[1 - axis];
				Place(c, padding.left + at.x, padding.top + at.y, s);
				pos += s[axis] + spacing;
			}
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup {
		internal override void Arrange() { Arrange(0); }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup {
		internal override void Arrange() { Arrange(1); }
	}
}
