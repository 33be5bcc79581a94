// Stand-in for the Unity engine: UI GridLayoutGroup (cells filled row by row from the upper left)
namespace UnityEngine.UI {
	/// <summary>
	/// No startCorner or startAxis: cells always fill row by row from the upper left, Unity's
	/// default.
	/// </summary>
	public class GridLayoutGroup : LayoutGroup {
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
		public Vector2 spacing { get; set; }
		public Constraint constraint { get; set; }
		public int constraintCount { get; set; } = 2;

		internal override void Arrange() {
			var cs = Children();
			Vector2 avail = rectTransform.rect.size - new Vector2(padding.horizontal, padding.vertical);
			int cols = constraint == Constraint.FixedColumnCount ? constraintCount
				: constraint == Constraint.FixedRowCount ? Mathf.CeilToInt(cs.Count / (float)constraintCount - 0.001f)
				: Mathf.FloorToInt((avail.x + spacing.x + 0.001f) / (cellSize.x + spacing.x));
			cols = Mathf.Max(1, Mathf.Min(cols, cs.Count));
			int rows = (cs.Count + cols - 1) / cols;
			Vector2 used = new Vector2(cols * (cellSize.x + spacing.x) - spacing.x, rows * (cellSize.y + spacing.y) - spacing.y);
			float x0 = padding.left + (avail.x - used.x) * AlignX, y0 = padding.top + (avail.y - used.y) * AlignY;
			for (int i = 0; i < cs.Count; i++)
				Place(cs[i], x0 + i % cols * (cellSize.x + spacing.x), y0 + i / cols * (cellSize.y + spacing.y), cellSize);
		}
	}
}
