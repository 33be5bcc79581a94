using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Intro cutscene of a run: starts the music, plays for a few seconds, then lets the game start.
/// </summary>
public class Cutscene : MonoBehaviour {
	public static event Action onCutSceneEnded;

	public float duration = 3f;

	void OnEnable() {
		GameManager.onStartCutScene += Play;
	}

	void OnDisable() {
		GameManager.onStartCutScene -= Play;
	}

	void Play() {
		StartCoroutine(Run());
	}

	IEnumerator Run() {
		AudioManager.instance.StartMusic(0f);
		Animator anim = GetComponent<Animator>();
		if (anim != null)
			anim.SetTrigger("Play");
		yield return new WaitForSeconds(duration);
		if (onCutSceneEnded != null)
			onCutSceneEnded();
	}
}
