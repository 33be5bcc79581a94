// Stand-in for the Unity engine: Mesh (normals and bounds; getters return copies as in Unity)
namespace UnityEngine {
	public sealed class Mesh : Object {
		Vector3[] m_Normals = new Vector3[0];

		public Bounds bounds { get; set; }
		public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }

		internal Mesh Copy() { return new Mesh { m_Normals = m_Normals, bounds = bounds, name = name + " Instance" }; }
	}
}
