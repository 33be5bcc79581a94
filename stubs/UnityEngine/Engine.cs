// Stand-in for the Unity engine: internal core (life cycle, messages, frame loop, destroy queue)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	internal static class Engine {
		internal static int assetScope, suspend, phase;
		internal static bool stepping;
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Component> enabled = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<AsyncOperation> asyncOps = new List<AsyncOperation>();
		internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), (MethodInfo m, Type p)> methods = new Dictionary<(Type, string), (MethodInfo m, Type p)>();

		internal static void Register(GameObject go) { if (!go.m_IsAsset) roots.Add(go); }
		internal static IEnumerable<GameObject> AllSceneObjects() {
			var stack = new Stack<Transform>();
			for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i].m_Transform);
			while (stack.Count > 0) {
				var t = stack.Pop();
				yield return t.m_GameObject;
				for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
			}
		}

		internal static void LogException(Exception e) {
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			var st = e.StackTrace?.Split('\n')[0].Trim();
			Console.Error.WriteLine($"[Exception] {e.GetType().Name}: {e.Message} {st}");
		}

		static (MethodInfo m, Type p) Find(Type type, string name) {
			if (methods.TryGetValue((type, name), out var r)) return r;
			for (var t = type; r.m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (var c in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					var ps = c.GetParameters();
					if (c.Name == name && ps.Length <= 1) { r = (c, ps.Length == 1 ? ps[0].ParameterType : null); break; }
				}
			return methods[(type, name)] = r;
		}
		/// <summary>Sends a message to a script by reflection; exceptions are logged. False when no such method.</summary>
		internal static bool Call(Object target, string name, object arg = null) {
			if (!(target is MonoBehaviour || target is ScriptableObject)) return false;
			var (m, p) = Find(target.GetType(), name);
			if (m == null) return false;
			try {
				var r = m.Invoke(target, p == null ? null : new[] { arg ?? (p.IsValueType ? Activator.CreateInstance(p) : null) });
				if (r is IEnumerator e && target is MonoBehaviour mb && mb.m_GameObject.activeInHierarchy) Coroutine.Start(mb, e);
			} catch (Exception e) { LogException(e); }
			return true;
		}

		internal static void Refresh(GameObject go) {
			if (suspend > 0 || go.m_IsAsset) return;
			foreach (var c in go.m_Components.ToArray()) RefreshComponent(c);
			foreach (var ch in go.m_Transform.m_Children.ToArray()) Refresh(ch.m_GameObject);
		}
		internal static void RefreshComponent(Component c) {
			var go = c.m_GameObject;
			if (suspend > 0 || go.m_IsAsset || c.m_Destroyed || c is Transform) return;
			if (go.activeInHierarchy) {
				if (!c.m_Awoken) {
					c.m_Awoken = true;
					Call(c, "Awake");
					if (c.m_Destroyed || !go.activeInHierarchy) return;
				}
				if (c.IsEnabled && !c.m_EnabledState) {
					c.m_EnabledState = true; enabled.Add(c);
					Call(c, "OnEnable");
					c.EngineEnable(true);
				} else if (!c.IsEnabled && c.m_EnabledState) Disable(c);
			} else if (c.m_EnabledState) Disable(c);
		}
		static void Disable(Component c) {
			c.m_EnabledState = false; enabled.Remove(c);
			if (c is MonoBehaviour mb && !c.m_GameObject.activeInHierarchy) StopCoroutines(mb, x => true);
			Call(c, "OnDisable");
			c.EngineEnable(false);
		}
		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match) {
			foreach (var c in coroutines.ToArray()) if (c.m_Owner == mb && match(c)) c.Stop();
		}
		internal static void AddInvoke(MonoBehaviour mb, string method, float time) => invokes.Add((mb, method, Time.time + time));

		internal static void QueueDestroy(Object obj) => destroyQueue.Add((obj, Time.time));
		internal static void DestroyNow(Object obj) {
			if (obj.m_Destroyed) return;
			if (obj is GameObject go) {
				var t = go.m_Transform;
				if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t); else roots.Remove(go);
				DestroyTree(go);
				t.m_Parent = null;
			} else if (obj is Component c) {
				DestroyComponent(c);
				c.m_GameObject.m_Components.RemoveAll(x => ReferenceEquals(x, c));
			} else {
				Call(obj, "OnDisable");
				Call(obj, "OnDestroy");
				obj.m_Destroyed = true;
			}
		}
		static void DestroyTree(GameObject go) {
			foreach (var c in go.m_Components.ToArray()) DestroyComponent(c);
			go.m_Destroyed = true;
			foreach (var ch in go.m_Transform.m_Children.ToArray()) DestroyTree(ch.m_GameObject);
		}
		static void DestroyComponent(Component c) {
			if (c.m_Destroyed) return;
			if (c.m_EnabledState) Disable(c);
			if (c is MonoBehaviour mb) { invokes.RemoveAll(i => i.target == mb); StopCoroutines(mb, x => true); }
			if (c.m_Awoken) Call(c, "OnDestroy");
			c.m_Destroyed = true;
		}

		internal static void SendAll(string message, object arg) {
			foreach (var go in new List<GameObject>(AllSceneObjects()))
				if (go.activeInHierarchy) foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed) Call(c, message, arg);
		}

		static void StartPass() {
			foreach (var c in enabled.ToArray())
				if (c is MonoBehaviour && c.m_EnabledState && !c.m_Started) { c.m_Started = true; Call(c, "Start"); }
		}
		static void UpdatePass(string message) {
			foreach (var c in enabled.ToArray())
				if (c.m_EnabledState && c.m_Started && c is MonoBehaviour) Call(c, message);
		}
		static void EnginePass(bool fixedStep) {
			foreach (var c in enabled.ToArray()) {
				if (!c.m_EnabledState) continue;
				try { if (fixedStep) c.EngineFixedUpdate(); else c.EngineUpdate(); } catch (Exception e) { LogException(e); }
			}
		}
		static void ResumeCoroutines(string kind) {
			phase++;
			foreach (var c in coroutines.ToArray()) if (!c.m_Done && c.Ready(kind)) c.Resume();
		}

		/// <summary>One frame: time, input, Start, FixedUpdate steps, Update, invokes, coroutines, LateUpdate, end of frame, destroys.</summary>
		internal static void Step(float dt) {
			stepping = true;
			try {
				Time.Advance(dt);
				Input.BeginFrame();
				phase++;
				StartPass();
				while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time) {
					// Fixed steps repeat until they catch up with the frame time, with no upper
					// bound, while Unity limits the catch-up per frame by Time.maximumDeltaTime.
					Time.s_FixedTime += Time.fixedDeltaTime;
					Time.s_InFixed = true;
					StartPass();
					UpdatePass("FixedUpdate");
					EnginePass(true);
					ResumeCoroutines("fixed");
					Time.s_InFixed = false;
				}
				StartPass();
				UpdatePass("Update");
				foreach (var i in invokes.ToArray()) {
					if (i.time > Time.time || !invokes.Remove(i)) continue;
					if (!i.target.m_Destroyed) Call(i.target, i.method);
				}
				foreach (var op in asyncOps.ToArray()) if (op.Tick()) asyncOps.Remove(op);
				ResumeCoroutines("update");
				EnginePass(false);
				StartPass();
				UpdatePass("LateUpdate");
				ResumeCoroutines("eof");
				foreach (var d in destroyQueue.ToArray())
					if (d.time <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
			} finally { Time.s_InFixed = false; stepping = false; }
			SceneManagement.SceneManager.RunPending();
		}

		internal static void Reset() {
			foreach (var go in roots.ToArray()) DestroyNow(go);
			roots.Clear(); enabled.Clear(); coroutines.Clear(); asyncOps.Clear(); invokes.Clear(); destroyQueue.Clear();
			suspend = assetScope = 0;
			Time.Reset();
			Input.Reset();
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		/// <summary>A loaded type by full or simple name (full name wins).</summary>
		internal static Type FindType(string name) {
			if (types.TryGetValue(name, out var t)) return t;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type[] all;
				try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = Array.FindAll(e.Types, x => x != null); }
				foreach (var x in all) if (x.FullName == name || x.Name == name && t == null) t = x;
			}
			return types[name] = t;
		}
	}
}
