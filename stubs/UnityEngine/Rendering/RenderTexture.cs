// Stand-in for the Unity engine: RenderTexture (size only; nothing is drawn)
namespace UnityEngine {
	public enum RenderTextureFormat { ARGB32 = 0 }

	public class RenderTexture : Texture {
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height) {
			this.width = width;
			this.height = height;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height);

		/// <summary>Hands a GetTemporary texture back; nothing is pooled here.</summary>
		public static void ReleaseTemporary(RenderTexture temp) { }
	}
}
