// Stand-in for the Unity engine: Sprite (a rectangle of a texture)
namespace UnityEngine {
	public sealed class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>Pivot in pixels from the rect's corner, as in Unity.</summary>
		public Vector2 pivot { get; private set; }

		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) {
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
		}
	}
}
