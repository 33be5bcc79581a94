// Stand-in for the Unity engine: AudioSource (play state advanced by unscaled time; makes no sound)
namespace UnityEngine {
	public sealed class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float time, oneShotLeft;

		public void Play() {
			if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
			time = 0;
			playing = true;
		}
		public void Stop() { playing = false; oneShotLeft = 0; time = 0; }
		public void PlayOneShot(AudioClip clip) {
			if (clip != null && enabled && gameObject.activeInHierarchy) oneShotLeft = Mathf.Max(oneShotLeft, clip.length);
		}

		protected internal override void EngineEnable(bool on) {
			if (!on) Stop();
			else if (playOnAwake) Play();
		}

		protected internal override void EngineUpdate() {
			if (AudioListener.pause) return;
			// Negative pitch advances time as positive pitch does; in Unity it plays the clip
			// backwards.
			float dt = Time.unscaledDeltaTime * Mathf.Abs(pitch);
			oneShotLeft -= dt;
			if (!playing) return;
			time += dt;
			if (clip == null || time >= clip.length) {
				if (loop && clip != null && clip.length > 0) time %= clip.length;
				else Stop();
			}
		}
	}
}
