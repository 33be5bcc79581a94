// Stand-in for the Unity engine: Component and Behaviour
namespace UnityEngine {
	public class Component : Object {
		internal GameObject m_GameObject;
		internal bool m_Awoken, m_EnabledState, m_Started;

		public GameObject gameObject => m_GameObject;
		public Transform transform => m_GameObject?.m_Transform;
		public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
		public bool CompareTag(string t) => m_GameObject.CompareTag(t);
		internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
		internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }
		internal virtual bool IsEnabled => true;

		/// <summary>Per-frame hook for built-in components (called when active and enabled, after Update).</summary>
		protected internal virtual void EngineUpdate() { }
		/// <summary>Per-fixed-step hook for built-in components (physics integration).</summary>
		protected internal virtual void EngineFixedUpdate() { }
		/// <summary>Hook for built-in components when they become enabled (true) or disabled (false).</summary>
		protected internal virtual void EngineEnable(bool on) { }

		public T GetComponent<T>() => m_GameObject.GetComponent<T>();
		public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);

		public void SendMessage(string methodName, object value = null) => m_GameObject.SendMessage(methodName, value);
	}

	public class Behaviour : Component {
		internal bool m_Enabled = true;
		public bool enabled {
			get => m_Enabled;
			set { if (m_Enabled == value) return; m_Enabled = value; if (m_GameObject != null) Engine.RefreshComponent(this); }
		}
		internal override bool IsEnabled => m_Enabled;
		public bool isActiveAndEnabled => m_EnabledState && !m_Destroyed;
	}
}
