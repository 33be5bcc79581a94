// Stand-in for the Unity engine: AudioSource (play state advanced by unscaled time; makes no sound)
namespace UnityEngine {
	public sealed class AudioSource : Behaviour {
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		[System.NonSerialized] bool playing, paused;
		[System.NonSerialized] float time, oneShotLeft;

		public bool isPlaying => !paused && (playing || oneShotLeft > 0);

		public void Play() {
			if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
			time = 0;
			playing = true;
			paused = false;
		}
		public void Stop() { playing = paused = false; oneShotLeft = 0; time = 0; }
		public void Pause() { paused = playing || oneShotLeft > 0; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) {
			if (clip != null && enabled && gameObject.activeInHierarchy) oneShotLeft = Mathf.Max(oneShotLeft, clip.length);
		}

		protected internal override void EngineEnable(bool on) {
			if (!on) Stop();
			else if (playOnAwake) Play();
		}

		protected internal override void EngineUpdate() {
			if (paused || AudioListener.pause) return;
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
