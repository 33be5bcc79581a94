// Stand-in for the Unity engine: coroutines, yield instructions and async operations
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction {
		float m_End = -1f;
		readonly float m_Time;
		public WaitForSecondsRealtime(float time) { m_Time = time; }
		public override bool keepWaiting {
			get {
				if (m_End < 0f) m_End = Time.realtimeSinceStartup + m_Time;
				if (Time.realtimeSinceStartup < m_End) return true;
				m_End = -1f;
				return false;
			}
		}
	}
	public sealed class WaitUntil : CustomYieldInstruction {
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => !m_Predicate();
	}
	public sealed class WaitWhile : CustomYieldInstruction {
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => m_Predicate();
	}

	public class AsyncOperation : YieldInstruction {
		internal bool m_Done;
		internal Action m_Complete;
		internal int m_StartFrame = Time.frameCount;
		public bool isDone => m_Done;
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>
		/// A handler added after the operation has finished is never called in this stub, whereas
		/// Unity calls such a handler at once.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal AsyncOperation(Action complete = null) { m_Complete = complete; Engine.asyncOps.Add(this); }
		/// <summary>Called once per frame; finishes one frame after the start (scene ops wait for allowSceneActivation).</summary>
		internal bool Tick() {
			if (Time.frameCount <= m_StartFrame) return false;
			if (!allowSceneActivation) return false;
			m_Complete?.Invoke();
			m_Done = true;
			try { completed?.Invoke(this); } catch (Exception e) { Engine.LogException(e); }
			return true;
		}
	}
	public class ResourceRequest : AsyncOperation {
		internal readonly Object m_Asset;
		internal ResourceRequest(Object asset) { m_Asset = asset; }
		public Object asset => m_Asset;
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour m_Owner;
		internal bool m_Done;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_WaitFrame, m_WaitPhase;
		internal float m_WaitUntil;
		List<Coroutine> m_Waiters;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine { m_Owner = owner };
			c.m_Stack.Push(routine);
			Engine.coroutines.Add(c);
			c.Resume();
			return c;
		}
		internal void Stop() { if (m_Done) return; m_Done = true; m_Stack.Clear(); Engine.coroutines.Remove(this); WakeWaiters(); }
		void WakeWaiters() {
			if (m_Waiters == null) return;
			foreach (var w in m_Waiters.ToArray()) if (!w.m_Done && w.m_Wait == this) w.Resume();
			m_Waiters = null;
		}

		/// <summary>True when the coroutine may go on in the given phase ("update", "eof", "fixed").</summary>
		internal bool Ready(string phase) {
			switch (m_Wait) {
				case WaitForEndOfFrame _: return phase == "eof" && m_WaitPhase < Engine.phase;
				case WaitForFixedUpdate _: return phase == "fixed" && m_WaitPhase < Engine.phase;
				case Coroutine _: return false;
				case AsyncOperation op: return phase == "update" && op.isDone;
				case WaitForSeconds _: return phase == "update" && Time.frameCount > m_WaitFrame && Time.time + 1e-4f >= m_WaitUntil;
				default: return phase == "update" && Time.frameCount > m_WaitFrame;
			}
		}

		internal void Resume() {
			m_Wait = null;
			while (!m_Done) {
				var top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.LogException(e); Stop(); return; }
				if (m_Done) return;
				if (!more) {
					m_Stack.Pop();
					if (m_Stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator e2) { m_Stack.Push(e2); continue; }
				m_Wait = y; m_WaitFrame = Time.frameCount; m_WaitPhase = Engine.phase;
				if (y is WaitForSeconds w) m_WaitUntil = Time.time + w.m_Seconds;
				if (y is Coroutine other) {
					if (other.m_Done) continue;
					(other.m_Waiters ??= new List<Coroutine>()).Add(this);
				}
				return;
			}
		}
	}
}
