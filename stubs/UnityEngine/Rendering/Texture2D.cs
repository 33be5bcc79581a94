// Stand-in for the Unity engine: Texture2D (size only; no pixel data is kept)
namespace UnityEngine {
	public class Texture2D : Texture {
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}

		/// <summary>Nothing is ever drawn, so there are no pixels to copy.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }

		/// <summary>There is no GPU copy to upload to.</summary>
		public void Apply() { }
	}
}
