using UnityEngine;

/// <summary>Animates the local scale from "from" to "to" (back and forth if loop).</summary>
public class TweenScale : MonoBehaviour {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;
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
		isPlaying = false;
		progress = 0;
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
		transform.localScale = Vector3.Lerp(from, to, t > 1 ? 2 - t : t);
	}
}
