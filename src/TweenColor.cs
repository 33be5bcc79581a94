using UnityEngine;
using UnityEngine.UI;

/// <summary>Animates the colour of the Graphic on its object.</summary>
public class TweenColor : Tween {
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void Apply(float t) {
		GetComponent<Graphic>().color = Color.Lerp(from, to, t);
	}
}
