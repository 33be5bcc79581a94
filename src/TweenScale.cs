/*
 * Lerps the local scale between from and to for each t that the base Tween passes in.
 */
using UnityEngine;

/// <summary>Animates the local scale.</summary>
public class TweenScale : Tween {
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Apply(float t) {
		transform.localScale = Vector3.Lerp(from, to, t);
	}
}
