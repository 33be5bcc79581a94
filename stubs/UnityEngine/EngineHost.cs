// Stand-in for the Unity engine: host API for start/ and tests (frame loop, scenes, assets, input, physics events, app state)
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class EngineHost {
		const float FrameTime = 1f / 60f;
		/// <summary>URLs passed to Application.OpenURL, in order.</summary>
		public static readonly List<string> openUrlLog = new List<string>();

		public static int frameCount => Time.frameCount;
		public static void Step() => Engine.Step(FrameTime);
		public static void Run(float seconds) { for (int n = (int)Math.Ceiling(seconds / FrameTime - 1e-4); n > 0; n--) Step(); }

		public static void RegisterScene(int buildIndex, string name, Action build) => SceneManager.s_Scenes[buildIndex] = (name, build);
		public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);
		/// <summary>GameObjects created while the scope is open are prefab assets (no life cycle, not in the scene).</summary>
		public static IDisposable AssetScope() { Engine.assetScope++; return new Scope(); }
		sealed class Scope : IDisposable { bool done; public void Dispose() { if (!done) { done = true; Engine.assetScope--; } } }
		public static void SetPersistentDataPath(string dir) => Application.SetDataPath(dir);

		/// <summary>Destroys every scene object; clears time, input, queues, screen size and the active scene.</summary>
		public static void Reset() {
			Engine.Reset();
			SceneManager.Reset();
			Screen.Reset();
			openUrlLog.Clear();
		}

		public static void SetTouch(Vector2 pixelPos) => Input.SetTouch(pixelPos);
		public static void ReleaseTouch() => Input.ReleaseTouch();
		public static void SetSecondTouch(Vector2? pixelPos) => Input.SetSecondTouch(pixelPos);
		public static void PressButton(string name) => Input.PressButton(name);
		public static void SetAxis(string name, float value) => Input.SetAxis(name, value);

		/// <summary>Sends OnCollisionEnter to target (and its rigidbody's object) about other, and back to other's side.</summary>
		public static void ReportCollision(GameObject target, Collider other) {
			var mine = target.GetComponentInChildren<Collider>(true);
			SendPhysics(target, mine, "OnCollisionEnter", new Collision(other, mine));
			if (mine != null) SendPhysics(other.gameObject, other, "OnCollisionEnter", new Collision(mine, other));
		}
		public static void ReportTrigger(Collider trigger, Collider other) {
			SendPhysics(trigger.gameObject, trigger, "OnTriggerEnter", other);
			SendPhysics(other.gameObject, other, "OnTriggerEnter", trigger);
		}
		static void SendPhysics(GameObject go, Collider col, string message, object arg) {
			var targets = new List<GameObject> { go };
			var rb = col != null ? col.attachedRigidbody : null;
			if (rb != null && rb.gameObject != go) targets.Add(rb.gameObject);
			foreach (var g in targets)
				if (g.activeInHierarchy) foreach (var c in g.m_Components.ToArray()) if (!c.m_Destroyed) Engine.Call(c, message, arg);
		}

		public static void SetApplicationPaused(bool paused) {
			Engine.SendAll("OnApplicationPause", paused);
			if (paused) PlayerPrefs.Save();
		}
		public static void Quit() {
			Engine.SendAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}
	}
}
