// Stand-in for the Unity engine: RenderSettings (scene fog, ambient light and skybox; state only)
namespace UnityEngine {
	public enum FogMode { Linear = 1, ExponentialSquared = 3 }

	public static class RenderSettings {
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300;
		public static Color ambientLight { get; set; }
		public static Material skybox { get; set; }
	}
}
