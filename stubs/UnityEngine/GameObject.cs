// Stand-in for the Unity engine: GameObject
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true, m_IsAsset, m_DontDestroy;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0) {
			foreach (var t in components) if (t != typeof(RectTransform)) AddComponent(t);
		}
		internal GameObject(string name, bool rect) {
			this.name = name;
			m_IsAsset = Engine.assetScope > 0;
			m_Transform = rect ? new RectTransform() : new Transform();
			Attach(m_Transform);
			Engine.Register(this);
		}

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any integer is stored here, while Unity reports an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here, while Unity throws for a tag that is not defined in the tag
		/// manager.
		/// </summary>
		public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
		/// <summary>
		/// This is a plain string comparison, so an undefined tag just gives false, while Unity
		/// reports an error for it.
		/// </summary>
		public bool CompareTag(string t) => m_Tag == t;
		public bool activeSelf => m_Active;
		public bool activeInHierarchy => m_Active && !m_Destroyed && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);
		public void SetActive(bool value) {
			if (m_Active == value) return;
			m_Active = value;
			Engine.Refresh(this);
		}

		internal void Attach(Component c) { c.m_GameObject = this; m_Components.Add(c); }
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in rc.types) if (t != null && GetComponent(t) == null) AddComponent(t);
			if (type == typeof(RectTransform) && !(m_Transform is RectTransform)) {
				Transform old = m_Transform, p = old.m_Parent;
				var rt = new RectTransform { m_GameObject = this, m_Parent = p };
				rt.CopyFrom(old);
				rt.m_Children.AddRange(old.m_Children);
				foreach (var ch in rt.m_Children) ch.m_Parent = rt;
				if (p != null) p.m_Children[p.m_Children.IndexOf(old)] = rt;
				m_Components[m_Components.IndexOf(old)] = m_Transform = rt;
				return rt;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.RefreshComponent(c);
			return c;
		}

		static bool Is<T>(Component c) => c is T && !c.m_Destroyed;
		public T GetComponent<T>() { foreach (var c in m_Components) if (Is<T>(c)) return (T)(object)c; return default; }
		public Component GetComponent(Type type) { foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c; return null; }
		public T[] GetComponents<T>() { var r = new List<T>(); foreach (var c in m_Components) if (Is<T>(c)) r.Add((T)(object)c); return r.ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { var r = new List<T>(); Collect(this, includeInactive, r, true); return r.Count > 0 ? r[0] : default; }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var r = new List<T>(); Collect(this, includeInactive, r, false); return r.ToArray(); }
		static bool Collect<T>(GameObject go, bool inactive, List<T> r, bool first) {
			if (!inactive && !go.activeInHierarchy) return false;
			foreach (var c in go.m_Components)
				if (Is<T>(c)) { r.Add((T)(object)c); if (first) return true; }
			foreach (var ch in go.m_Transform.m_Children) if (Collect(ch.m_GameObject, inactive, r, first) && first) return true;
			return false;
		}
		public T GetComponentInParent<T>(bool includeInactive = false) { var a = GetComponentsInParent<T>(includeInactive, true); return a.Length > 0 ? a[0] : default; }
		T[] GetComponentsInParent<T>(bool includeInactive, bool first) {
			var r = new List<T>();
			for (var t = m_Transform; t != null; t = t.m_Parent) {
				if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
				foreach (var c in t.m_GameObject.m_Components) if (Is<T>(c)) { r.Add((T)(object)c); if (first) return r.ToArray(); }
			}
			return r.ToArray();
		}

		/// <summary>
		/// A message with no receiver passes silently here, while Unity's default SendMessage
		/// options log an error for it.
		/// </summary>
		public void SendMessage(string methodName, object value = null) => Send(new[] { this }, methodName, value);
		/// <summary>Calls the method on every script of the active objects; a missing receiver is not reported.</summary>
		static void Send(IEnumerable<GameObject> gos, string method, object arg) {
			foreach (var g in gos)
				if (g.activeInHierarchy) foreach (var c in g.m_Components.ToArray())
					if (c is MonoBehaviour && !c.m_Destroyed) Engine.Call(c, method, arg);
		}

		/// <summary>Finds an active object by name or by path ("a/b", "/root/a").</summary>
		public static GameObject Find(string name) {
			var parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			foreach (var go in Engine.AllSceneObjects())
				if (go.activeInHierarchy && MatchPath(go.m_Transform, parts, rooted)) return go;
			return null;
		}
		static bool MatchPath(Transform t, string[] parts, bool rooted) {
			for (int i = parts.Length - 1; i >= (rooted ? 1 : 0); i--) {
				if (t == null || t.name != parts[i]) return false;
				t = t.m_Parent;
			}
			return !rooted || t == null;
		}
	}
}
