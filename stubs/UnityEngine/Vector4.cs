// Stand-in for the Unity engine: Vector4
using System;

namespace UnityEngine {
	[Serializable]
	public struct Vector4 : IEquatable<Vector4> {
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z + w * w);
		public static Vector4 MoveTowards(Vector4 cur, Vector4 target, float maxDelta) {
			Vector4 d = target - cur; float m = d.magnitude;
			return m <= maxDelta || m == 0f ? target : cur + d * (maxDelta / m);
		}
		public static Vector4 operator +(Vector4 a, Vector4 b) => new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
		public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
		public static Vector4 operator *(Vector4 a, float d) => new Vector4(a.x * d, a.y * d, a.z * d, a.w * d);
		public bool Equals(Vector4 o) => x == o.x && y == o.y && z == o.z && w == o.w;
		public override bool Equals(object o) => o is Vector4 v && Equals(v);
		/// <summary>
		/// Seeded per process, unlike Unity's fixed hash, so values differ between runs.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2}, {w:F2})";
	}
}
