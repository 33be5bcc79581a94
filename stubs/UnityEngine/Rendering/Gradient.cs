// Stand-in for the Unity engine: Gradient (colour and alpha keys, linear blend)
using System;

namespace UnityEngine {
	[Serializable]
	public struct GradientColorKey {
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	[Serializable]
	public struct GradientAlphaKey {
		public float alpha;
		public float time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient {
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) {
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time) {
			Color c = Blend(colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color, time);
			c.a = Blend(alphaKeys.Length, i => alphaKeys[i].time, i => new Color(0, 0, 0, alphaKeys[i].alpha), time).a;
			return c;
		}

		static Color Blend(int n, Func<int, float> t, Func<int, Color> v, float time) {
			if (n == 0) return Color.white;
			if (time <= t(0)) return v(0);
			for (int i = 1; i < n; i++)
				if (time <= t(i)) return Color.Lerp(v(i - 1), v(i), (time - t(i - 1)) / Mathf.Max(t(i) - t(i - 1), 1e-6f));
			return v(n - 1);
		}
	}
}
