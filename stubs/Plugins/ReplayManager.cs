// Stand-in for the screen recorder plugin: recording state only, nothing is captured.
using System;
using UnityEngine;

/// <summary>
/// IsStarting is always false, and ShowUI shows nothing but calls onClosed at once.
/// </summary>
public static class ReplayManager {
	static bool recording;

	public static bool IsStarting() {
		return false;
	}

	public static void StartRecording(bool microphone) {
		recording = true;
		Console.Error.WriteLine("[ReplayManager] StartRecording" + (microphone ? " with microphone" : ""));
	}

	public static void StopRecording() {
		Console.Error.WriteLine("[ReplayManager] StopRecording" + (recording ? "" : ": not recording"));
		recording = false;
	}

	public static void Discard() {
		recording = false;
		Console.Error.WriteLine("[ReplayManager] Discard");
	}

	public static void ShowUI(RectTransform anchor, Action onClosed) {
		Console.Error.WriteLine("[ReplayManager] ShowUI: no recording to show");
		onClosed?.Invoke();
	}
}
