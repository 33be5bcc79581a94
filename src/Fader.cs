using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Full-screen cover whose alpha (CanvasGroup, else Image) goes to 1 on FadeOut and 0 on FadeIn.</summary>
public class Fader : MonoBehaviour {
	public static Fader instance;

	CanvasGroup group;
	Image image;
	int fadeId;

	void Awake() {
		instance = this;
		group = GetComponent<CanvasGroup>();
		image = GetComponent<Image>();
	}

	/// <summary>Sets the cover at once, ending any fade in progress.</summary>
	public void SetFadeLevel(float level) {
		fadeId++;
		Apply(level);
	}

	/// <summary>onDone runs once the screen is covered.</summary>
	public void FadeOut(float duration, bool unscaled, Action onDone) {
		Fade(1, duration, unscaled, onDone);
	}

	/// <summary>The returned Coroutine can be yielded to wait for the end of the fade.</summary>
	public Coroutine FadeIn(float duration, bool unscaled = true, Action onDone = null) {
		return Fade(0, duration, unscaled, onDone);
	}

	Coroutine Fade(float target, float duration, bool unscaled, Action onDone) {
		return StartCoroutine(Animate(++fadeId, target, duration, unscaled, onDone));
	}

	/// <summary>A newer fade or SetFadeLevel ends this one without its callback.</summary>
	IEnumerator Animate(int id, float target, float duration, bool unscaled, Action onDone) {
		float from = group != null ? group.alpha : image.color.a;
		for(float t = 0; t < duration; t += unscaled ? Time.unscaledDeltaTime : Time.deltaTime) {
			Apply(Mathf.Lerp(from, target, t / duration));
			yield return null;
			if(id != fadeId)
				yield break;
		}
		Apply(target);
		if(onDone != null)
			onDone();
	}

	void Apply(float alpha) {
		if(group != null) {
			group.alpha = alpha;
			group.blocksRaycasts = alpha > 0;
		} else {
			Color c = image.color;
			c.a = alpha;
			image.color = c;
			image.raycastTarget = alpha > 0;
		}
	}
}
