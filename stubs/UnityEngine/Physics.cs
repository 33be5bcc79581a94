// Stand-in for the Unity engine: Physics, Rigidbody, colliders, collisions, LayerMask (no collision simulation)
using System;

namespace UnityEngine {
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }
	public enum RigidbodyInterpolation { None = 0 }
	[Flags]
	public enum RigidbodyConstraints {
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112
	}

	public static class Physics {
		static readonly bool[,] s_Ignore = new bool[32, 32];
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { s_Ignore[layer1, layer2] = s_Ignore[layer2, layer1] = ignore; }
		/// <summary>Casts against the active, enabled box colliders on the mask's layers; hitInfo is the nearest hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = default;
			Ray ray = new Ray(origin, direction);
			foreach (BoxCollider c in Object.FindObjectsOfType<BoxCollider>())
				if (c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && Hits(c, ray, maxDistance, out float distance, out Vector3 normal)
					&& (hitInfo.collider == null || distance < hitInfo.distance))
					hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, normal = normal, collider = c, distance = distance };
			return hitInfo.collider != null;
		}
		/// <summary>A ray (as from Camera.ScreenPointToRay) hits the active, enabled box colliders on the mask's layers.</summary>
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask);

		static bool Hits(BoxCollider c, Ray ray, float maxDistance, out float near, out Vector3 normal) {
			Transform t = c.transform;
			Vector3 o = t.InverseTransformPoint(ray.origin) - c.center, d = t.InverseTransformPoint(ray.origin + ray.direction) - c.center - o;
			near = 0f;
			normal = Vector3.zero;
			float far = maxDistance;
			for (int i = 0; i < 3; i++) {
				float h = c.size[i] * 0.5f;
				// If the origin lies inside the box, near stays 0 and the box is reported as hit
				// at distance 0. Unity's raycast does not report a collider that contains the
				// ray's origin.
				if (d[i] == 0f) { if (Mathf.Abs(o[i]) > h) return false; continue; }
				float a = (-h - o[i]) / d[i], b = (h - o[i]) / d[i];
				if (Mathf.Min(a, b) > near) { near = Mathf.Min(a, b); normal = Vector3.zero; normal[i] = -Mathf.Sign(d[i]); }
				far = Mathf.Min(far, Mathf.Max(a, b));
			}
			normal = t.TransformDirection(normal).normalized;
			return near <= far;
		}
	}

	public struct RaycastHit {
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider collider { get; set; }
		public float distance { get; set; }
	}

	public struct LayerMask {
		int m_Mask;
		/// <summary>
		/// Layer names are fixed in this stub. In Unity they come from the project's tag and layer
		/// settings.
		/// </summary>
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Vehicle", "Destructible", "HamsterBall" };
		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
		public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);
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
		public float mass { get; set; } = 1f;
		public RigidbodyInterpolation interpolation { get; set; }
		public RigidbodyConstraints constraints { get; set; }

		Vector3 Change(Vector3 f, ForceMode mode) => mode switch {
			ForceMode.Force => f / mass * Time.fixedDeltaTime, ForceMode.Acceleration => f * Time.fixedDeltaTime,
			ForceMode.Impulse => f / mass, _ => f
		};
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Change(force, mode); }
		public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic) angularVelocity += Change(torque, mode); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) => AddTorque(transform.TransformDirection(torque), mode);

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
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);
	}
	public class BoxCollider : Collider {
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}
	/// <summary>
	/// Raycast tests only BoxColliders, so a MeshCollider is never hit in this stub. Unity's
	/// raycast tests mesh colliders too.
	/// </summary>
	public class MeshCollider : Collider { }

	/// <summary>Made by EngineHost.ReportCollision: describes the other collider as seen from the receiver.</summary>
	public class Collision {
		internal Collision(Collider other, Collider mine) {
			collider = other;
		}
		public Collider collider { get; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
	}
}
