// Stand-in for the Unity engine: UI Image
namespace UnityEngine.UI {
	public class Image : MaskableGraphic {
		public Sprite sprite { get; set; }
	}
}
