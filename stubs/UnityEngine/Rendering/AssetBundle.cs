// Stand-in for the Unity engine: AssetBundle (a bundle file on disk; it yields no assets)
using System.IO;

namespace UnityEngine {
	public class AssetBundle : Object {
		AssetBundle() { }

		/// <summary>Null when the file is missing, as in Unity.</summary>
		public static AssetBundle LoadFromFile(string path) {
			string full = Path.GetFullPath(path);
			if (!File.Exists(full)) return null;
			return new AssetBundle { name = Path.GetFileName(full) };
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(); }
	}
}
