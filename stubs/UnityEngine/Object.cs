// Stand-in for the Unity engine: UnityEngine.Object (identity, destroyed-null semantics, Instantiate, Destroy, Find)
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		static int s_NextId;
		int m_InstanceID = ++s_NextId;
		string m_Name = "";
		internal bool m_Destroyed;

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => m_Name;
		internal virtual void SetName(string value) { m_Name = value ?? ""; }
		internal Object CloneObject() { var o = (Object)MemberwiseClone(); o.m_InstanceID = ++s_NextId; return o; }
		public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";
		public override int GetHashCode() => m_InstanceID;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Instantiate(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		/// <summary>Destroys at the end of the frame.</summary>
		public static void Destroy(Object obj) {
			if (IsNull(obj)) return;
			// Unity logs this as an error and leaves the transform in place; this stub throws
			// instead.
			if (obj is Transform) throw new InvalidOperationException("Destroying the transform component is not permitted.");
			Engine.QueueDestroy(obj);
		}
		public static void DestroyImmediate(Object obj) {
			if (IsNull(obj)) return;
			if (obj is Transform) throw new InvalidOperationException("Destroying the transform component is not permitted.");
			Engine.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!IsNull(go)) go.m_DontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) { var a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
		public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		public static Object[] FindObjectsOfType(Type type) {
			var r = new List<Object>();
			foreach (var go in Engine.AllSceneObjects()) {
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) r.Add(c);
			}
			return r.ToArray();
		}
	}
}
