// Stand-in for the Unity engine: AudioClip (length only; holds no samples)
namespace UnityEngine {
	public sealed class AudioClip : Object {
		int samples, frequency;
		public float length => frequency > 0 ? (float)samples / frequency : 0;

		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}
}
