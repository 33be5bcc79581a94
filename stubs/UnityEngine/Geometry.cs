// Stand-in for the Unity engine: Rect, Bounds, Ray
using System;

namespace UnityEngine {
	[Serializable]
	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Vector2 size => new Vector2(width, height);
		public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);
		/// <summary>
		/// For a negative width or height this gives the smaller corner, while Unity's min and max
		/// return x, y and x+width, y+height unchanged.
		/// </summary>
		public Vector2 min => new Vector2(Math.Min(x, x + width), Math.Min(y, y + height));
		public Vector2 max => new Vector2(Math.Max(x, x + width), Math.Max(y, y + height));
		public bool Contains(Vector2 p) { Vector2 a = min, b = max; return p.x >= a.x && p.x < b.x && p.y >= a.y && p.y < b.y; }
		public bool Contains(Vector3 p) => Contains((Vector2)p);
		public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
	}

	[Serializable]
	public struct Bounds {
		Vector3 m_Center, m_Extents;
		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }
		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 extents { get => m_Extents; set => m_Extents = value; }
		public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
		public Vector3 min => m_Center - m_Extents;
		public Vector3 max => m_Center + m_Extents;
		public void Encapsulate(Vector3 p) {
			Vector3 mn = Vector3.Min(min, p), mx = Vector3.Max(max, p);
			m_Extents = (mx - mn) * 0.5f; m_Center = mn + m_Extents;
		}
		public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
	}

	public struct Ray {
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 origin { get; set; }
		/// <summary>
		/// The setter stores the value as given, while Unity normalizes it the way the constructor
		/// does.
		/// </summary>
		public Vector3 direction { get; set; }
	}
}
