using UnityEngine;
using UnityEngine.UI;

/// <summary>Animates the colour of the Graphic on its object from "from" to "to" (back and forth if loop).</summary>
public class TweenColor : MonoBehaviour {
	public Color from = Color.white;
	public Color to = Color.white;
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

	/// <summary>Stops at the start; apply shows the "from" colour now.</summary>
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
		GetComponent<Graphic>().color = Color.Lerp(from, to, t > 1 ? 2 - t : t);
	}
}
