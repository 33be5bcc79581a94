// Stand-in for the Unity engine: Time (deterministic, advanced by EngineHost.Step)
namespace UnityEngine {
	public static class Time {
		internal static float s_Time, s_Delta, s_Unscaled, s_UnscaledDelta, s_Smooth, s_FixedTime;
		internal static bool s_InFixed;
		internal static int s_Frame;
		static float s_Scale = 1f;

		public static float time => s_InFixed ? s_FixedTime : s_Time;
		public static float deltaTime => s_InFixed ? fixedDeltaTime : s_Delta;
		public static float unscaledTime => s_Unscaled;
		public static float unscaledDeltaTime => s_UnscaledDelta;
		public static float smoothDeltaTime => s_Smooth;
		/// <summary>
		/// Advances only when a frame is stepped, so it counts simulated seconds, not real ones as
		/// in Unity.
		/// </summary>
		public static float realtimeSinceStartup => s_Unscaled;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount => s_Frame;
		public static float timeScale {
			get => s_Scale;
			set { if (value < 0f || value > 100f) throw new System.ArgumentException("Time.timeScale is out of range."); s_Scale = value; }
		}

		internal static void Reset() {
			s_Time = s_Delta = s_Unscaled = s_UnscaledDelta = s_Smooth = s_FixedTime = 0f;
			s_InFixed = false; s_Frame = 0; s_Scale = 1f; fixedDeltaTime = 0.02f;
		}
		internal static void Advance(float dt) {
			s_Frame++;
			s_UnscaledDelta = dt; s_Unscaled += dt;
			s_Delta = System.Math.Min(dt, 1f / 3f) * s_Scale; s_Time += s_Delta;
			s_Smooth = s_Frame == 1 ? s_Delta : s_Smooth + (s_Delta - s_Smooth) * 0.2f;
		}
	}
}
