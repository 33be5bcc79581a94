// Stand-in for the Unity engine: Material (shader only; draws nothing)
namespace UnityEngine {
	public class Material : Object {
		public Shader shader { get; set; }

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			shader = source.shader;
			name = source.name;
		}
	}
}
