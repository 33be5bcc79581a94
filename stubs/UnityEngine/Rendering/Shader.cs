// Stand-in for the Unity engine: Shader (every shader name exists; global properties are kept)
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Shader : Object {
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

		public static Shader Find(string name) {
			if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
			return s;
		}

		public static int PropertyToID(string name) {
			// IDs run 1, 2, 3 in order of first request, an order Unity does not promise.
			if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
			return id;
		}

		public static void SetGlobalColor(string name, Color value) { globals[PropertyToID(name)] = value; }
	}
}
