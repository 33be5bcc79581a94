// Stand-in for the Unity engine: Resources (host-registered assets, files under <app>/Resources, art placeholders)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public static class Resources {
		static readonly Dictionary<string, Object> s_Registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		static readonly string[] s_Images = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp", ".exr" };
		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
		static string Norm(string p) => p.Replace('\\', '/').Trim('/');

		internal static void Register(string path, Object asset) => s_Registered[Norm(path)] = asset;
		/// <summary>The resource path an asset was registered or loaded under, or null.</summary>
		internal static string PathOf(Object o) {
			foreach (var kv in s_Registered) if (ReferenceEquals(kv.Value, o)) return kv.Key;
			foreach (var kv in s_Loaded) if (ReferenceEquals(kv.Value, o)) return kv.Key.Split('|')[0];
			return null;
		}

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type systemTypeInstance) {
			var type = systemTypeInstance ?? typeof(Object);
			path = Norm(path);
			if (s_Registered.TryGetValue(path, out var a) && a) {
				if (type.IsInstanceOfType(a)) return a;
				if (a is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			}
			string key = path + "|" + type.FullName;
			foreach (var k in new[] { path, key })
				if (s_Loaded.TryGetValue(k, out var cached) && cached && type.IsInstanceOfType(cached)) return cached;
			var o = FromFile(path, type) ?? Placeholder(path, type);
			if (o != null) { o.name = path.Substring(path.LastIndexOf('/') + 1); s_Loaded[s_Loaded.ContainsKey(path) ? key : path] = o; }
			return o;
		}

		static string FindFile(string path) {
			var full = Path.Combine(Root, path);
			var dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (var ext in new[] { ".json", ".txt", ".bytes" }) if (File.Exists(full + ext)) return full + ext;
			return Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
		}
		static Object FromFile(string path, Type type) {
			var file = FindFile(path);
			if (file == null || s_Images.Contains(Path.GetExtension(file).ToLowerInvariant())) return null;
			var bytes = File.ReadAllBytes(file);
			if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object)) {
				var so = JsonUtility.NewScriptableObject(Encoding.UTF8.GetString(bytes), type);
				if (so != null || type != typeof(Object)) return so;
			}
			return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(bytes) : null;
		}
		/// <summary>Blank art for a missing Sprite/Texture/Material/Mesh/AudioClip (and a TextAsset of an image path).</summary>
		static Object Placeholder(string path, Type type) {
			if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(4, 4);
			if (type == typeof(Material)) return new Material(Shader.Find("Standard"));
			if (type == typeof(Mesh)) return new Mesh();
			if (type == typeof(AudioClip)) return AudioClip.Create(path, 0, 1, 44100, false);
			if (type == typeof(TextAsset) && s_Images.Contains(Path.GetExtension(path).ToLowerInvariant())) return new TextAsset();
			return null;
		}

		public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
		public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
		/// <summary>
		/// The load runs during this call, so the asset exists before the request is returned; in
		/// Unity it finishes on a later frame.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest(Load(path, type));

		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path, Type systemTypeInstance) {
			path = Norm(path);
			var names = new SortedSet<string>(StringComparer.Ordinal);
			foreach (var k in s_Registered.Keys) if (path == "" || k == path || k.StartsWith(path + "/")) names.Add(k);
			var dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
				foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
					names.Add(Norm(Path.ChangeExtension(Path.GetRelativePath(Root, f), null)));
			var r = new List<Object>();
			foreach (var n in names) { var o = Load(n, systemTypeInstance); if (o) r.Add(o); }
			return r.ToArray();
		}

		/// <summary>The next Load of this asset's path reads it again.</summary>
		public static void UnloadAsset(Object assetToUnload) {
			foreach (var k in s_Loaded.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList()) s_Loaded.Remove(k);
		}
		/// <summary>
		/// Frees nothing and clears no cache entry; Unity unloads assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}
}
