// Stand-in for the Unity engine: UI ScrollRect (content offset as normalized positions; no dragging or inertia)
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class ScrollRect : UIBehaviour {
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }

		public float horizontalNormalizedPosition { get => Get(0); set => Set(0, value); }
		public float verticalNormalizedPosition { get => Get(1); set => Set(1, value); }

		// Viewport rect and content min/size in viewport space, as Unity's view and content bounds.
		void Bounds(int axis, out float viewMin, out float contentMin, out float hidden) {
			RectTransform view = viewport != null ? viewport : (RectTransform)transform;
			Rect v = view.rect, c = content.rect;
			Vector3 a = view.InverseTransformPoint(content.TransformPoint(c.min)), b = view.InverseTransformPoint(content.TransformPoint(c.max));
			viewMin = v.min[axis];
			contentMin = Mathf.Min(a[axis], b[axis]);
			hidden = Mathf.Abs(b[axis] - a[axis]) - v.size[axis];
		}

		float Get(int axis) {
			Bounds(axis, out float viewMin, out float contentMin, out float hidden);
			if (hidden <= 0) return viewMin > contentMin ? 1 : 0;
			return (viewMin - contentMin) / hidden;
		}

		void Set(int axis, float value) {
			Bounds(axis, out float viewMin, out float contentMin, out float hidden);
			Vector2 p = content.anchoredPosition;
			p[axis] += viewMin - value * hidden - contentMin;
			content.anchoredPosition = p;
		}
	}
}
