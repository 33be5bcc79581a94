// Stand-in for the Unity engine: AssetBundle (a bundle file on disk; it yields no assets)
using System.IO;

namespace UnityEngine {
	public class AssetBundle : Object {
		string path;

		AssetBundle() { }

		/// <summary>Null when the file is missing, as in Unity.</summary>
		public static AssetBundle LoadFromFile(string path) {
			string full = Path.GetFullPath(path);
			if (!File.Exists(full)) return null;
			return new AssetBundle { path = full, name = Path.GetFileName(full) };
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return new AssetBundleCreateRequest(LoadFromFile(path)); }

		public Object LoadAsset(string name) { return null; }
		public T LoadAsset<T>(string name) where T : Object { return null; }
		public Object[] LoadAllAssets() { return new Object[0]; }

		public void Unload(bool unloadAllLoadedObjects) { DestroyImmediate(this); }
	}
}
