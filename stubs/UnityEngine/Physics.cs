// Stand-in for the Unity engine: Physics, Rigidbody, colliders, collisions, LayerMask (no collision simulation)
using System;

namespace UnityEngine {
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }
	[Flags]
	public enum RigidbodyConstraints {
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public static class Physics {
		public const int DefaultRaycastLayers = -5;
		static readonly bool[,] s_Ignore = new bool[32, 32];
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { s_Ignore[layer1, layer2] = s_Ignore[layer2, layer1] = ignore; }
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) => s_Ignore[layer1, layer2];
		// Queries find nothing: there is no physics world.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { hitInfo = default; return false; }
		/// <summary>A ray (as from Camera.ScreenPointToRay) hits the active, enabled box colliders on the mask's layers.</summary>
		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
			Array.Exists(Object.FindObjectsOfType<BoxCollider>(), c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && Hits(c, ray, maxDistance));

		static bool Hits(BoxCollider c, Ray ray, float maxDistance) {
			Transform t = c.transform;
			Vector3 o = t.InverseTransformPoint(ray.origin) - c.center, d = t.InverseTransformPoint(ray.origin + ray.direction) - c.center - o;
			float near = 0f, far = maxDistance;
			for (int i = 0; i < 3; i++) {
				float h = c.size[i] * 0.5f;
				if (d[i] == 0f) { if (Mathf.Abs(o[i]) > h) return false; continue; }
				float a = (-h - o[i]) / d[i], b = (h - o[i]) / d[i];
				near = Mathf.Max(near, Mathf.Min(a, b));
				far = Mathf.Min(far, Mathf.Max(a, b));
			}
			return near <= far;
		}
	}

	public struct RaycastHit {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	public struct LayerMask {
		int m_Mask;
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Vehicle", "Destructible", "HamsterBall" };
		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
		public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);
		public static string LayerToName(int layer) => layer >= 0 && layer < s_Names.Length ? s_Names[layer] ?? "" : "";
		public static int GetMask(params string[] layerNames) {
			int m = 0;
			foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
			return m;
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public RigidbodyInterpolation interpolation { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		public void MovePosition(Vector3 p) => transform.position = p;
		public void MoveRotation(Quaternion r) => transform.rotation = r;

		Vector3 Change(Vector3 f, ForceMode mode) => mode switch {
			ForceMode.Force => f / mass * Time.fixedDeltaTime, ForceMode.Acceleration => f * Time.fixedDeltaTime,
			ForceMode.Impulse => f / mass, _ => f
		};
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Change(force, mode); }
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Change(torque, mode); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);

		/// <summary>Integrates velocity and angular velocity, honouring constraints; no gravity, no collisions.</summary>
		protected internal override void EngineFixedUpdate() {
			if (isKinematic) return;
			float dt = Time.fixedDeltaTime;
			int c = (int)constraints;
			Vector3 v = velocity, w = angularVelocity;
			for (int i = 0; i < 3; i++) {
				if ((c & (2 << i)) != 0) v[i] = 0f;
				if ((c & (16 << i)) != 0) w[i] = 0f;
			}
			velocity = v; angularVelocity = w;
			var t = transform;
			if (v != Vector3.zero) t.position += v * dt;
			if (w != Vector3.zero) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
		}
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);
	}
	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}
	public class SphereCollider : Collider {
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}
	public class MeshCollider : Collider {
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
	}

	public struct ContactPoint {
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	/// <summary>Made by EngineHost.ReportCollision: describes the other collider as seen from the receiver.</summary>
	public class Collision {
		internal Collision(Collider other, Collider mine) {
			collider = other;
			Rigidbody a = other != null ? other.attachedRigidbody : null, b = mine != null ? mine.attachedRigidbody : null;
			relativeVelocity = (a != null ? a.velocity : Vector3.zero) - (b != null ? b.velocity : Vector3.zero);
			var p = other != null ? other.transform.position : Vector3.zero;
			contacts = new[] { new ContactPoint { point = p, normal = mine != null ? (mine.transform.position - p).normalized : Vector3.up } };
		}
		public Collider collider { get; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
		public Vector3 relativeVelocity { get; }
		public ContactPoint[] contacts { get; }
	}
}
