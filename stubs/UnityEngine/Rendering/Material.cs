// Stand-in for the Unity engine: Material (shader and property values; draws nothing)
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		// Replaced, never changed in place, so copies made by Instantiate stay independent.
		Dictionary<int, object> props = new Dictionary<int, object>();
		public Shader shader { get; set; }

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			shader = source.shader;
			props = source.props;
			name = source.name;
		}

		void Put(string name, object value) { props = new Dictionary<int, object>(props) { [Shader.PropertyToID(name)] = value }; }

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public void SetColor(string name, Color value) { Put(name, value); }
		public Color GetColor(string name) { return Shader.Get(props, Shader.PropertyToID(name), Color.white); }
		public void SetFloat(string name, float value) { Put(name, value); }
		public float GetFloat(string name) { return Shader.Get(props, Shader.PropertyToID(name), 0f); }
		public void SetTexture(string name, Texture value) { Put(name, value); }
		public Texture GetTexture(string name) { return Shader.Get<Texture>(props, Shader.PropertyToID(name), null); }
	}
}
