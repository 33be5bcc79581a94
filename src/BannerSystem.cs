using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offer banners built from template children named by AddBanner's name. Each holds a Button (on
/// it or below), its normal content "OnAppear" and an info overlay with Texts "Fill/Title" and
/// "Fill/Subtitle".
/// </summary>
public class BannerSystem : MonoBehaviour {
	public enum BannerType { Earn, Spend, Promo }

	public class Banner {
		public Transform root;
		internal BannerSystem owner;
		internal string name;
		internal Func<Banner, bool> shouldShow;
		internal Button button;

		public bool active {
			get { return root.gameObject.activeSelf; }
		}

		/// <summary>Asks shouldShow again.</summary>
		public bool eligible {
			get { return shouldShow(this); }
		}

		/// <summary>A short scale pulse to draw attention.</summary>
		public void Flash() {
			if(root.gameObject.activeInHierarchy)
				owner.StartCoroutine(owner.Pulse(root));
		}

		/// <summary>true: normal tappable content, overlay hidden; false: content hidden, not tappable.</summary>
		public void SetVisibleState(bool visible) {
			Show("OnAppear", visible);
			Show("Fill", !visible);
			button.interactable = visible;
		}

		/// <summary>Shows the info overlay; a null text is left as it is.</summary>
		public void SetFillState(string title, string subtitle = null) {
			Show("Fill", true);
			SetText("Fill/Title", title);
			SetText("Fill/Subtitle", subtitle);
		}

		public void SetActive(bool on) {
			root.gameObject.SetActive(on);
			owner.Refreshed();
		}

		void Show(string path, bool on) {
			Transform t = root.Find(path);
			if(t != null)
				t.gameObject.SetActive(on);
		}

		void SetText(string path, string text) {
			Text t = root.Get<Text>(path);
			if(text != null && t != null)
				t.text = text;
		}
	}

	public Action onRefresh;

	readonly List<Banner> banners = new List<Banner>();
	bool awoken;

	/// <summary>Hides every template; runs once however often it is called.</summary>
	public void Awake() {
		if(awoken)
			return;
		awoken = true;
		foreach(Transform t in transform.GetChildren(true))
			t.gameObject.SetActive(false);
	}

	public Banner AddBanner(BannerType type, string name, Action onClick, Func<Banner, bool> shouldShow) {
		Banner banner = new Banner { owner = this, name = name, shouldShow = shouldShow, root = transform.Find(name) };
		banner.button = banner.root.GetComponentInChildren<Button>(true);
		banner.button.Set(() => onClick());
		banners.Add(banner);
		return banner;
	}

	/// <summary>Shows the banners whose shouldShow is true and reports each shown name.</summary>
	public void FillComplete(Action<string> onBannerDisplayed) {
		gameObject.SetActive(true);
		foreach(Banner b in banners) {
			bool show = b.shouldShow(b);
			b.root.gameObject.SetActive(show);
			if(show && onBannerDisplayed != null)
				onBannerDisplayed(b.name);
		}
		Refreshed();
	}

	public void SetActive(bool on) {
		gameObject.SetActive(on);
		Refreshed();
	}

	void Refreshed() {
		if(onRefresh != null)
			onRefresh();
	}

	/// <summary>The shown banners form a row between the first active buttons of the two rows.</summary>
	public void RefreshControllerNavigation(Button[] topRow, Button[] bottomRow) {
		List<Button> row = new List<Button>();
		foreach(Banner b in banners)
			if(b.root.gameObject.activeInHierarchy)
				row.Add(b.button);
		Gamepad.LinkButtonsHorizontally(row.ToArray());
		Button top = FirstActive(topRow), bottom = FirstActive(bottomRow);
		Button middle = row.Count > 0 ? row[0] : null;
		foreach(Button b in row)
			Link(b, top, bottom, true, true);
		foreach(Button b in topRow)
			Link(b, null, middle ?? bottom, false, true);
		foreach(Button b in bottomRow)
			Link(b, middle ?? top, null, true, false);
	}

	static Button FirstActive(Button[] buttons) {
		return Array.Find(buttons, b => b != null && b.gameObject.activeInHierarchy);
	}

	static void Link(Button b, Button up, Button down, bool setUp, bool setDown) {
		if(b == null)
			return;
		Navigation nav = b.navigation;
		nav.mode = Navigation.Mode.Explicit;
		if(setUp)
			nav.selectOnUp = up;
		if(setDown)
			nav.selectOnDown = down;
		b.navigation = nav;
	}

	internal IEnumerator Pulse(Transform t) {
		Vector3 scale = Vector3.one;
		for(float time = 0; time < 0.4f; time += Time.unscaledDeltaTime) {
			t.localScale = scale * (1 + 0.15f * Mathf.Sin(time / 0.4f * Mathf.PI));
			yield return null;
		}
		t.localScale = scale;
	}
}
