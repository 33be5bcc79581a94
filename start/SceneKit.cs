// Builds the objects a scene holds: nodes by path, components, labels, buttons and prefab assets.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class SceneKit
{
	/// <summary>Finds or makes the object at path ("a/b/c") under parent, or a root when parent is null.
	/// Nodes under a RectTransform, or made with ui, get a RectTransform.</summary>
	public static GameObject Node(Transform parent, string path, bool ui = false) {
		Transform t = parent;
		if (string.IsNullOrEmpty(path))
			return t.gameObject;
		foreach (string name in path.Split('/')) {
			Transform next = t != null ? t.Find(name) : null;
			if (next == null) {
				bool rect = ui || t is RectTransform;
				GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
				if (t != null)
					go.transform.SetParent(t, false);
				next = go.transform;
			}
			t = next;
		}
		return t.gameObject;
	}

	public static T Add<T>(Transform parent, string path, bool ui = false) where T : Component {
		GameObject go = Node(parent, path, ui);
		T c = go.GetComponent<T>();
		return c != null ? c : go.AddComponent<T>();
	}

	public static T Add<T>(GameObject go) where T : Component {
		return Add<T>(go.transform, null);
	}

	public static Text Label(Transform parent, string path, string text = "") {
		Text label = Add<Text>(parent, path, true);
		label.text = text;
		return label;
	}

	/// <summary>A button with an Image and a "Text" child holding its label.</summary>
	public static Button Button(Transform parent, string path, string label = null) {
		Button b = Add<Button>(parent, path, true);
		Add<Image>(b.transform, null);
		if (label != null)
			Label(b.transform, "Text", label);
		return b;
	}

	public static GameObject Inactive(GameObject go) {
		go.SetActive(false);
		return go;
	}

	/// <summary>Makes a prefab asset, registered under its resource path.</summary>
	public static GameObject Prefab(string path, Action<GameObject> build) {
		using (EngineHost.AssetScope()) {
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			build(go);
			EngineHost.RegisterResource(path, go);
			return go;
		}
	}
}
