// Stand-in for the Unity engine: RenderSettings (scene fog, ambient light and skybox; state only)
namespace UnityEngine {
	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

	public static class RenderSettings {
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300;
		public static Color ambientLight { get; set; }
		public static Color ambientSkyColor { get; set; }
		public static Color ambientEquatorColor { get; set; }
		public static Color ambientGroundColor { get; set; }
		public static float ambientIntensity { get; set; } = 1;
		public static Material skybox { get; set; }
	}
}
