// Stand-in for the Unity engine: LineRenderer (positions, colours and width; draws nothing)
using System;

namespace UnityEngine {
	public sealed class LineRenderer : Renderer {
		Vector3[] m_Positions = new Vector3[0];
		public Gradient colorGradient { get; set; } = new Gradient();
		public float widthMultiplier { get; set; } = 1;
		public bool useWorldSpace { get; set; } = true;

		public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
		public void SetPositions(Vector3[] positions) { Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length)); }
		public int GetPositions(Vector3[] positions) {
			int n = Math.Min(positions.Length, m_Positions.Length);
			Array.Copy(m_Positions, positions, n);
			return n;
		}

		public Color startColor { get => colorGradient.Evaluate(0); set => SetColors(value, endColor); }
		public Color endColor { get => colorGradient.Evaluate(1); set => SetColors(startColor, value); }
		void SetColors(Color a, Color b) {
			colorGradient = new Gradient();
			colorGradient.SetKeys(new[] { new GradientColorKey(a, 0), new GradientColorKey(b, 1) }, new[] { new GradientAlphaKey(a.a, 0), new GradientAlphaKey(b.a, 1) });
		}
	}
}
