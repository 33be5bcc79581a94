// Stand-in for the Unity engine: Renderer (materials, enabled, world bounds; draws nothing)
using System.Collections.Generic;

namespace UnityEngine {
	public class Renderer : Component {
		Material[] m_Materials = new Material[0];
		[System.NonSerialized] readonly HashSet<Material> owned = new HashSet<Material>();

		public bool enabled { get; set; } = true;
		internal override bool IsEnabled => enabled;

		public Material sharedMaterial {
			get => m_Materials.Length > 0 ? m_Materials[0] : null;
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }

		/// <summary>As in Unity, reading gives this renderer its own copy of each shared material.</summary>
		public Material[] materials {
			get {
				for (int i = 0; i < m_Materials.Length; i++) {
					Material m = m_Materials[i];
					if (m != null && !owned.Contains(m)) {
						m_Materials[i] = m = new Material(m) { name = m.name + " (Instance)" };
						owned.Add(m);
					}
				}
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; owned.UnionWith(value); }
		}
		public Material material {
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; owned.Add(value); }
		}

		public Bounds bounds {
			get {
				MeshFilter mf = GetComponent<MeshFilter>();
				// Without a MeshFilter the box has zero size at the transform, even for line or
				// particle renderers, whose Unity bounds cover what they draw.
				Bounds lb = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : default;
				Bounds b = new Bounds(transform.TransformPoint(lb.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
				return b;
			}
		}
	}
}
