using UnityEngine;

/// <summary>Runs a tween from "from" (0) to "to" (1) over duration, in unscaled time (back and forth if loop).</summary>
public abstract class Tween : MonoBehaviour {
	public float duration = 0.5f;
	public bool loop;
	public bool playOnEnable;

	public bool isPlaying { get; private set; }
	float progress;

	void OnEnable() {
		if(playOnEnable)
			Play();
	}

	public void Play() {
		progress = 0;
		isPlaying = true;
		Apply();
	}

	/// <summary>Stops and goes back to "from".</summary>
	public void Stop() {
		Reset(true);
	}

	/// <summary>Stops at the start; apply shows "from" now.</summary>
	public void Reset(bool apply) {
		isPlaying = false;
		progress = 0;
		if(apply)
			Apply();
	}

	public void SetProgress(float value) {
		progress = value;
		Apply();
	}

	void Update() {
		if(!isPlaying)
			return;
		progress += Time.unscaledDeltaTime / duration;
		if(progress >= 1 && !loop) {
			progress = 1;
			isPlaying = false;
		}
		Apply();
	}

	void Apply() {
		float t = Mathf.Repeat(progress, 2);
		Apply(t > 1 ? 2 - t : t);
	}

	/// <summary>Shows the tween at t, 0 being "from" and 1 "to".</summary>
	protected abstract void Apply(float t);
}
