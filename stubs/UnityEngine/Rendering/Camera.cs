// Stand-in for the Unity engine: Camera (projection state and screen/world conversions; draws nothing)
using System;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float fieldOfView { get; set; } = 60;
		public float nearClipPlane { get; set; } = 0.3f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5;
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }
		float m_Aspect = -1;

		/// <summary>The first enabled camera on an active GameObject tagged "MainCamera".</summary>
		public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.enabled && c.CompareTag("MainCamera"));

		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		public float aspect { get => m_Aspect > 0 ? m_Aspect : pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1; set => m_Aspect = value; }

		/// <summary>Nothing is drawn.</summary>
		public void Render() { }

		// Half extents of the view at distance 1 (perspective) or in world units (orthographic).
		Vector2 Half => orthographic ? new Vector2(orthographicSize * aspect, orthographicSize)
			: new Vector2(Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * aspect, Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad));

		Vector2 Ndc(Vector3 p) => new Vector2(p.x / pixelWidth * 2 - 1, p.y / pixelHeight * 2 - 1);

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Vector2 n = Ndc(position), h = Half;
			float s = orthographic ? 1 : position.z;
			return transform.position + transform.rotation * new Vector3(n.x * h.x * s, n.y * h.y * s, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 h = Half;
			float s = orthographic || l.z == 0 ? 1 : l.z;
			return new Vector3((l.x / (h.x * s) + 1) * 0.5f * pixelWidth, (l.y / (h.y * s) + 1) * 0.5f * pixelHeight, l.z);
		}

		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(near, orthographic ? transform.forward : near - transform.position);
		}
	}
}
