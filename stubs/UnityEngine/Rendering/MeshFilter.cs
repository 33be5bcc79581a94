// Stand-in for the Unity engine: MeshFilter (reading mesh gives this filter its own copy, as in Unity)
namespace UnityEngine {
	public sealed class MeshFilter : Component {
		Mesh m_Mesh;
		[System.NonSerialized] Mesh owned;

		public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
		public Mesh mesh {
			get {
				if (owned == null || m_Mesh != owned) m_Mesh = owned = m_Mesh != null ? m_Mesh.Copy() : new Mesh();
				return owned;
			}
			set => m_Mesh = owned = value;
		}
	}
}
