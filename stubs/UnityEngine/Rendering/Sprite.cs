// Stand-in for the Unity engine: Sprite (a rectangle of a texture)
namespace UnityEngine {
	public sealed class Sprite : Object {
		public Texture2D texture { get; private set; }

		Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { texture = texture };
		}
	}
}
