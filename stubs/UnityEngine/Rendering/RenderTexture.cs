// Stand-in for the Unity engine: RenderTexture (size, format, temporary pool; nothing is drawn)
using System.Collections.Generic;

namespace UnityEngine {
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

	public class RenderTexture : Texture {
		static readonly List<RenderTexture> pool = new List<RenderTexture>();
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default) {
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) {
			RenderTexture rt = pool.Find(t => t != null && t.width == width && t.height == height && t.depth == depthBuffer && t.format == format);
			if (rt == null) return new RenderTexture(width, height, depthBuffer, format);
			pool.Remove(rt);
			return rt;
		}

		public static void ReleaseTemporary(RenderTexture temp) {
			if (temp != null && !pool.Contains(temp)) pool.Add(temp);
		}

		/// <summary>Frees the (absent) GPU memory; the object stays usable.</summary>
		public void Release() { }
	}
}
