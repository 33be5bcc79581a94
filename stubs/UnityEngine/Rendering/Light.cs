// Stand-in for the Unity engine: Light (state only)
namespace UnityEngine {
	public sealed class Light : Behaviour {
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1;
		public int cullingMask { get; set; } = -1;
	}
}
