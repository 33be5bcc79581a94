// Stand-in for the Unity engine: Mesh (vertex data and bounds; getters return copies as in Unity)
namespace UnityEngine {
	public sealed class Mesh : Object {
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];

		public Bounds bounds { get; set; }
		public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }

		internal Mesh Copy() { return new Mesh { m_Vertices = m_Vertices, m_Normals = m_Normals, bounds = bounds, name = name + " Instance" }; }

		public void RecalculateBounds() {
			if (m_Vertices.Length == 0) { bounds = default; return; }
			Vector3 min = m_Vertices[0], max = min;
			foreach (Vector3 v in m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}
}
