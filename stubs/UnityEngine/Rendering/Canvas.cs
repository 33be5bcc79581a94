// Stand-in for the Unity engine: Canvas (state only)
namespace UnityEngine {
	public enum RenderMode { ScreenSpaceOverlay }

	public sealed class Canvas : Behaviour {
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
	}
}
