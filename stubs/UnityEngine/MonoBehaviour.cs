// Stand-in for the Unity engine: MonoBehaviour and ScriptableObject
using System;
using System.Collections;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (routine == null) throw new NullReferenceException("routine is null");
			// Unity logs an error when a coroutine is started on an inactive GameObject and then
			// returns null; this stub returns null without logging anything.
			if (!m_GameObject.activeInHierarchy) return null;
			return Coroutine.Start(this, routine);
		}

		public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
	}

	public class ScriptableObject : Object {
		public static ScriptableObject CreateInstance(Type type) {
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.Init();
			return so;
		}
		internal void Init() { Engine.Call(this, "Awake"); Engine.Call(this, "OnEnable"); }
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}
}
