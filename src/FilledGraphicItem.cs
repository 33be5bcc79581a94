/*
 * Wraps a root Transform and an ordered list of graphics registered through AddGraphic;
 * FillGraphics matches values to graphics by position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>A shown/hidden root whose graphics are filled in order (Sprite → Image, string → Text).</summary>
public class FilledGraphicItem {
	public Transform transform;
	readonly List<Graphic> graphics = new List<Graphic>();

	public bool active {
		get { return transform.gameObject.activeSelf; }
	}

	public FilledGraphicItem(Transform root) {
		transform = root;
	}

	public void AddGraphic(Graphic graphic) {
		graphics.Add(graphic);
	}

	/// <summary>
	/// Stops at the shorter list; a value that is neither Sprite nor string, null included, leaves
	/// its graphic unchanged.
	/// </summary>
	public void FillGraphics(params object[] values) {
		for(int i = 0; i < values.Length && i < graphics.Count; i++) {
			if(values[i] is Sprite)
				((Image)graphics[i]).sprite = (Sprite)values[i];
			else if(values[i] is string)
				((Text)graphics[i]).text = (string)values[i];
		}
	}

	public void SetActive(bool on) {
		transform.gameObject.SetActive(on);
	}
}
