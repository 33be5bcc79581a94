// Stand-in helper for the plugins: runs their callbacks on the main thread on a later frame.
using System;
using System.Collections.Concurrent;
using UnityEngine;

public class PluginLoop : MonoBehaviour {
	static readonly ConcurrentQueue<(int frame, Action run)> queue = new ConcurrentQueue<(int, Action)>();
	static PluginLoop instance;

	/// <summary>Main thread: runs the action on a later frame.</summary>
	public static void Later(Action run) {
		Ensure();
		queue.Enqueue((Time.frameCount, run));
	}

	/// <summary>Any thread: runs the action on the main thread on the next frame (after Ensure).</summary>
	public static void Post(Action run) {
		queue.Enqueue((-1, run));
	}

	public static void Ensure() {
		if (instance == null) {
			GameObject go = new GameObject("PluginLoop");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<PluginLoop>();
		}
	}

	void Update() {
		DraranorHttp.PaceFrame();
		(int frame, Action run) item;
		while (queue.TryPeek(out item) && item.frame < Time.frameCount && queue.TryDequeue(out item)) {
			item.run();
		}
	}

	void OnDestroy() {
		if (instance == this) {
			queue.Clear();
		}
	}
}
