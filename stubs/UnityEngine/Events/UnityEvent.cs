// Stand-in for the Unity engine: UnityEvent
using System;

namespace UnityEngine.Events {
	[Serializable]
	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) { Add(call); }
		public void Invoke() { Invoke(d => ((UnityAction)d)()); }
	}
}
