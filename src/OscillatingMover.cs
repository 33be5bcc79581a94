using UnityEngine;

/// <summary>Pulses the local scale around its value at enable time while enabled.</summary>
public class OscillatingMover : MonoBehaviour {
	public float amplitude = 0.1f;
	public float frequency = 1f;

	Vector3 baseScale;
	float time;

	void OnEnable() {
		baseScale = transform.localScale;
		time = 0;
	}

	void Update() {
		time += Time.deltaTime;
		transform.localScale = baseScale * (1 + amplitude * Mathf.Sin(time * frequency * 2 * Mathf.PI));
	}

	void OnDisable() {
		transform.localScale = baseScale;
	}
}
