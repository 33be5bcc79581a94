// Stand-in for the Unity engine: Input (touch, mouse simulated from touch 0, virtual buttons, axes)
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch {
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input {
		static bool s_HostDown, s_Touched, s_WasDown, s_Down;
		static Vector2 s_HostPos, s_Pos;
		static Vector2? s_HostPos1;
		static bool s_Down1;
		static Vector2 s_Pos1;
		static Touch[] s_Touches = new Touch[0];
		static HashSet<string> s_PendingButtons = new HashSet<string>(), s_Buttons = new HashSet<string>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		public static int touchCount => s_Touches.Length;
		public static Touch[] touches => (Touch[])s_Touches.Clone();
		public static Touch GetTouch(int index) => s_Touches[index];
		public static Vector3 mousePosition => new Vector3(s_Pos.x, s_Pos.y, 0f);
		/// <summary>
		/// Only button 0 is simulated, driven by finger 0, so every other button always reads as
		/// up.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && s_Down;
		public static bool GetMouseButtonDown(int button) => button == 0 && s_Down && !s_WasDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && !s_Down && s_WasDown;
		/// <summary>
		/// This is a fixed value, while Unity reports the device's accelerometer.
		/// </summary>
		public static Vector3 acceleration => new Vector3(0f, 0f, -1f);
		/// <summary>
		/// Unknown names give 0 and false here, while Unity throws for an axis or button that is
		/// not set up in the Input Manager.
		/// </summary>
		public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out var v) ? v : 0f;
		public static bool GetButtonDown(string buttonName) => s_Buttons.Contains(buttonName);

		internal static void SetTouch(Vector2 p) { s_HostDown = true; s_Touched = true; s_HostPos = p; }
		internal static void ReleaseTouch() { s_HostDown = false; s_HostPos1 = null; }
		/// <summary>Finger 1 down or moved at p (null lifts it); it counts only while finger 0 is down.</summary>
		internal static void SetSecondTouch(Vector2? p) { s_HostPos1 = p; }
		internal static void PressButton(string name) => s_PendingButtons.Add(name);
		internal static void SetAxis(string name, float v) { s_Axes[name] = v; }

		/// <summary>Turns the host's input since the last frame into this frame's touches, mouse and button states.</summary>
		internal static void BeginFrame() {
			s_WasDown = s_Down;
			s_Down = s_HostDown || s_Touched && !s_WasDown;
			s_Touched = false;
			var prev = s_Pos;
			if (s_Down) s_Pos = s_HostPos;
			if (s_Down || s_WasDown) {
				var ph = !s_Down ? TouchPhase.Ended : !s_WasDown ? TouchPhase.Began : s_Pos != prev ? TouchPhase.Moved : TouchPhase.Stationary;
				s_Touches = new[] { new Touch { position = s_Pos, phase = ph } };
			} else s_Touches = new Touch[0];
			bool was1 = s_Down1;
			s_Down1 = s_HostPos1.HasValue && s_Touches.Length > 0;
			if (s_Down1 || was1 && s_Touches.Length > 0) {
				var ph1 = !s_Down1 ? TouchPhase.Ended : !was1 ? TouchPhase.Began : s_HostPos1.Value != s_Pos1 ? TouchPhase.Moved : TouchPhase.Stationary;
				if (s_Down1) s_Pos1 = s_HostPos1.Value;
				s_Touches = new[] { s_Touches[0], new Touch { position = s_Pos1, phase = ph1 } };
			}
			(s_Buttons, s_PendingButtons) = (s_PendingButtons, s_Buttons); s_PendingButtons.Clear();
		}
		internal static void Reset() {
			s_HostDown = s_Touched = s_WasDown = s_Down = false;
			s_HostPos = s_Pos = Vector2.zero; s_Touches = new Touch[0];
			s_HostPos1 = null; s_Down1 = false;
			s_PendingButtons.Clear(); s_Buttons.Clear(); s_Axes.Clear();
		}
	}
}
