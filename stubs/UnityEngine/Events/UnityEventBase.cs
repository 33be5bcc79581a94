// Stand-in for the Unity engine: UnityEvent listener list (runtime listeners only, not copied by Instantiate)
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events {
	[Serializable]
	public abstract class UnityEventBase {
		// Kept outside the object, so a copy made by Instantiate starts with no listeners, as in Unity.
		static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> calls = new ConditionalWeakTable<UnityEventBase, List<Delegate>>();
		List<Delegate> Calls => calls.GetValue(this, e => new List<Delegate>());

		protected void Add(Delegate d) { if (d != null) Calls.Add(d); }
		public void RemoveAllListeners() { Calls.Clear(); }

		protected void Invoke(Action<Delegate> call) {
			foreach (Delegate d in Calls.ToArray()) call(d);
		}
	}
}
