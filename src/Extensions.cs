using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>Small helpers for finding, wiring and measuring scene objects.</summary>
public static class Extensions {
	/// <summary>Component T on the child at path (on c itself with no path); null if the child is missing.</summary>
	public static T Get<T>(this Component c, string path = null) where T : Component {
		Transform t = path == null ? c.transform : c.transform.Find(path);
		return t == null ? null : t.GetComponent<T>();
	}

	public static T Get<T>(this GameObject go, string path = null) where T : Component {
		return go.transform.Get<T>(path);
	}

	/// <summary>Replaces every listener of the button with this one.</summary>
	public static void Set(this Button b, UnityAction action) {
		b.onClick.RemoveAllListeners();
		b.onClick.AddListener(action);
	}

	public static T First<T>(this T[] a) {
		return a[0];
	}

	public static Transform[] GetChildren(this Transform t, bool includeInactive) {
		List<Transform> list = new List<Transform>();
		for(int i = 0; i < t.childCount; i++) {
			Transform c = t.GetChild(i);
			if(includeInactive || c.gameObject.activeSelf)
				list.Add(c);
		}
		return list.ToArray();
	}

	public static GameObject[] GetChildren(this GameObject go, bool includeInactive) {
		return Array.ConvertAll(go.transform.GetChildren(includeInactive), c => c.gameObject);
	}

	public static void EnableOnly(this GameObject[] objects, int index) {
		for(int i = 0; i < objects.Length; i++)
			objects[i].SetActive(i == index);
	}

	/// <summary>Sets the text and shows the object only when the text is not empty.</summary>
	public static void SetActiveContent(this Text t, string s) {
		t.text = s;
		t.gameObject.SetActive(!string.IsNullOrEmpty(s));
	}

	/// <summary>Moves the content along the scroll axes so the world point sits at the viewport's centre.</summary>
	public static void CenterOn(this ScrollRect sr, Vector3 worldPos) {
		RectTransform view = sr.viewport != null ? sr.viewport : (RectTransform)sr.transform;
		Vector3 delta = view.TransformPoint(view.rect.center) - worldPos;
		if(!sr.horizontal)
			delta.x = 0;
		if(!sr.vertical)
			delta.y = 0;
		delta.z = 0;
		sr.content.position += delta;
		sr.velocity = Vector2.zero;
	}

	/// <summary>World bounds enclosing every renderer under go (a point at its position if none).</summary>
	public static Bounds GetRendererBounds(this GameObject go) {
		Renderer[] rs = go.GetComponentsInChildren<Renderer>();
		if(rs.Length == 0)
			return new Bounds(go.transform.position, Vector3.zero);
		Bounds b = rs[0].bounds;
		for(int i = 1; i < rs.Length; i++)
			b.Encapsulate(rs[i].bounds);
		return b;
	}

	public static bool TryGet<T>(this GameObject go, out T component) where T : Component {
		component = go.GetComponent<T>();
		return component != null;
	}

	/// <summary>The rect in screen pixels, for comparing with Input.mousePosition.</summary>
	public static Rect GetScreenRect(this RectTransform rt, Canvas canvas) {
		Vector3[] c = new Vector3[4];
		rt.GetWorldCorners(c);
		Camera cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
		Vector3 min = cam != null ? cam.WorldToScreenPoint(c[0]) : c[0];
		Vector3 max = cam != null ? cam.WorldToScreenPoint(c[2]) : c[2];
		return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
	}
}
