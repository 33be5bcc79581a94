// Stand-in for the Unity engine: SceneManager, Scene, LoadSceneMode
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single = 0 }

	public struct Scene {
		internal int m_Index;
		public int buildIndex => m_Index;
	}

	public static class SceneManager {
		internal static readonly Dictionary<int, (string name, Action build)> s_Scenes = new Dictionary<int, (string, Action)>();
		internal static int s_Active = -1;
		static int s_Pending = -1;
		static bool s_Loading;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() => new Scene { m_Index = s_Active };

		/// <summary>Loads at the end of the current frame (at once when called outside a frame).</summary>
		public static void LoadScene(int sceneBuildIndex) {
			Check(sceneBuildIndex);
			if (Engine.stepping || s_Loading) s_Pending = sceneBuildIndex;
			else { Load(sceneBuildIndex); RunPending(); }
		}
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) {
			Check(sceneBuildIndex);
			return new AsyncOperation(() => Load(sceneBuildIndex));
		}
		/// <summary>
		/// An unregistered index throws here, while Unity only logs an error and loads nothing.
		/// </summary>
		static void Check(int i) { if (!s_Scenes.ContainsKey(i)) throw new ArgumentException($"Scene with build index {i} is not registered."); }

		internal static void RunPending() {
			if (s_Pending < 0) return;
			int i = s_Pending; s_Pending = -1;
			Load(i);
		}
		static void Load(int index) {
			foreach (var go in Engine.roots.ToArray()) if (!go.m_DontDestroy) Engine.DestroyNow(go);
			s_Active = index;
			s_Loading = true;
			Engine.suspend++;
			try {
				try { s_Scenes[index].build(); } catch (Exception e) { Engine.LogException(e); } finally { Engine.suspend--; }
				foreach (var go in Engine.roots.ToArray()) Engine.Refresh(go);
				try { sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single); } catch (Exception e) { Engine.LogException(e); }
			} finally { s_Loading = false; }
		}
		internal static void Reset() { s_Active = -1; s_Pending = -1; s_Loading = false; }
	}
}
