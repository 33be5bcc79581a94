// Stand-in for the Unity engine: Texture2D (size and format only; no pixel data is kept)
namespace UnityEngine {
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture {
		public TextureFormat format { get; internal set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) {
			this.width = width;
			this.height = height;
			format = textureFormat;
		}

		public void LoadRawTextureData(byte[] data) {
			int bpp = format == TextureFormat.Alpha8 ? 1 : format == TextureFormat.RGB24 ? 3 : 4;
			if (data.Length < width * height * bpp)
				throw new System.InvalidOperationException("LoadRawTextureData: not enough data provided (will result in overread).");
		}

		/// <summary>Nothing is ever drawn, so there are no pixels to copy.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }

		/// <summary>There is no GPU copy to upload to.</summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
	}
}
