// Stand-in for the Unity engine: Animator (parameters, triggers, states; animation events attached by the host)
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum AnimatorUpdateMode { Normal, UnscaledTime = 2 }

	public class Animator : Behaviour {
		[Serializable]
		class AnimEvent { public string key, function; public float time; public object parameter; }

		List<AnimEvent> m_Events = new List<AnimEvent>();
		[NonSerialized] readonly List<KeyValuePair<AnimEvent, float>> pending = new List<KeyValuePair<AnimEvent, float>>();
		[NonSerialized] readonly List<string> triggers = new List<string>();

		public float speed { get; set; } = 1;
		public AnimatorUpdateMode updateMode { get; set; }
		bool Running => enabled && gameObject.activeInHierarchy;

		/// <summary>Host API: when the animator enters the state (Play) or gets the trigger (SetTrigger), or for ""
		/// when it becomes enabled (or now, if it already is), functionName is sent to its GameObject after time seconds.</summary>
		public void AddEvent(string stateOrTrigger, float time, string functionName, object parameter = null) {
			var e = new AnimEvent { key = stateOrTrigger, time = time, function = functionName, parameter = parameter };
			m_Events.Add(e);
			if (e.key == "" && isActiveAndEnabled) pending.Add(new KeyValuePair<AnimEvent, float>(e, time));
		}

		public void SetTrigger(string name) { if (Running && !triggers.Contains(name)) triggers.Add(name); }

		/// <summary>normalizedTime >= 1 skips the state's clip to its end, so its events fire at once.</summary>
		public void Play(string stateName, int layer, float normalizedTime) {
			if (Running) Enter(stateName, normalizedTime >= 1);
		}

		void Enter(string key, bool atEnd = false) {
			pending.RemoveAll(p => p.Key.key == key);
			foreach (AnimEvent e in m_Events.ToArray()) {
				if (e.key != key) continue;
				if (atEnd) Fire(e);
				else pending.Add(new KeyValuePair<AnimEvent, float>(e, e.time));
			}
		}

		void Fire(AnimEvent e) {
			if (e.parameter == null) SendMessage(e.function);
			else SendMessage(e.function, e.parameter);
		}

		protected internal override void EngineEnable(bool on) {
			if (on) Enter("");
			else { pending.Clear(); triggers.Clear(); }
		}

		protected internal override void EngineUpdate() {
			foreach (string t in triggers.ToArray()) Enter(t);
			triggers.Clear();
			float dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
			for (int i = 0; i < pending.Count; i++) pending[i] = new KeyValuePair<AnimEvent, float>(pending[i].Key, pending[i].Value - dt);
			foreach (var p in pending.ToArray()) {
				if (p.Value > 0 || !pending.Remove(p)) continue;
				Fire(p.Key);
				if (!Running) break;
			}
		}
	}
}
