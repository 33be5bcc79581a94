// Stand-in for the Unity engine: LineRenderer (positions and colours; draws nothing)
using System;

namespace UnityEngine {
	public sealed class LineRenderer : Renderer {
		Vector3[] m_Positions = new Vector3[0];
		public Gradient colorGradient { get; set; } = new Gradient();
		public bool useWorldSpace { get; set; } = true;

		public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
		public void SetPositions(Vector3[] positions) { Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length)); }
	}
}
