// Stand-in for the Unity engine: ImageConversion (reads a PNG/JPEG's size; pixels are not decoded)
namespace UnityEngine {
	public static class ImageConversion {
		/// <summary>
		/// Any data with a readable size header returns true, even if damaged past it; Unity
		/// decodes the whole image.
		/// </summary>
		public static bool LoadImage(this Texture2D tex, byte[] data) {
			int w = 0, h = 0;
			if (data != null && data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') {
				w = BE(data, 16) << 16 | BE(data, 18);
				h = BE(data, 20) << 16 | BE(data, 22);
			} else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8) {
				for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BE(data, i + 2)) {
					int m = data[i + 1];
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) {
						h = BE(data, i + 5);
						w = BE(data, i + 7);
						break;
					}
				}
			}
			bool ok = w > 0 && h > 0;
			tex.width = ok ? w : 8;
			tex.height = ok ? h : 8;
			return ok;
		}

		static int BE(byte[] d, int i) { return d[i] << 8 | d[i + 1]; }
	}
}
