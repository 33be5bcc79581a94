// Stand-in for the Unity engine: AudioListener (global volume and pause)
namespace UnityEngine {
	public sealed class AudioListener : Behaviour {
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}
}
