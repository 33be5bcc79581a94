// Stand-in for the Unity engine: Mathf
using System;

namespace UnityEngine {
	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Tan(float f) => (float)Math.Tan(f);
		public static float Atan(float f) => (float)Math.Atan(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Abs(float f) => Math.Abs(f);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Sign(float f) => f >= 0f ? 1f : -1f;
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
		/// <summary>
		/// Unity overloads SmoothDamp with defaults of infinity for maxSpeed and Time.deltaTime for
		/// the time step. Here every caller must pass both.
		/// </summary>
		public static float SmoothDamp(float cur, float target, ref float vel, float smoothTime, float maxSpeed, float dt) {
			smoothTime = Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime, x = omega * dt, exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float maxChange = maxSpeed * smoothTime, change = Clamp(cur - target, -maxChange, maxChange), orig = target;
			target = cur - change;
			float temp = (vel + omega * change) * dt;
			vel = (vel - omega * temp) * exp;
			float r = target + (change + temp) * exp;
			if (orig - cur > 0f == r > orig) { r = orig; vel = dt > 0f ? (r - orig) / dt : 0f; }
			return r;
		}

		static readonly int[] perm = BuildPerm();
		static int[] BuildPerm() {
			var r = new System.Random(0); var p = new int[512];
			for (int i = 0; i < 256; i++) p[i] = i;
			for (int i = 255; i > 0; i--) { int j = r.Next(i + 1); (p[i], p[j]) = (p[j], p[i]); }
			Array.Copy(p, 0, p, 256, 256);
			return p;
		}
		static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
		static float Grad(int h, float x, float y) => ((h & 1) == 0 ? x : -x) + ((h & 2) == 0 ? y : -y);
		static float L(float a, float b, float t) => a + (b - a) * t;
		/// <summary>2D gradient noise in 0..1.</summary>
		public static float PerlinNoise(float x, float y) {
			int xi = FloorToInt(x) & 255, yi = FloorToInt(y) & 255;
			float xf = x - (float)Math.Floor(x), yf = y - (float)Math.Floor(y), u = Fade(xf), v = Fade(yf);
			int aa = perm[perm[xi] + yi], ab = perm[perm[xi] + yi + 1], ba = perm[perm[xi + 1] + yi], bb = perm[perm[xi + 1] + yi + 1];
			// Unity documents that its PerlinNoise can return values slightly below 0 or above 1.
			// This stub clamps the result into 0..1.
			return Clamp01((L(L(Grad(aa, xf, yf), Grad(ba, xf - 1, yf), u), L(Grad(ab, xf, yf - 1), Grad(bb, xf - 1, yf - 1), u), v) + 1f) * 0.5f);
		}
	}
}
