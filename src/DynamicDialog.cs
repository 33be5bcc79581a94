using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog over a Transform with Panel/Title, Panel/Body, Panel/Icon (Texts, Image), the buttons
/// under Panel/Buttons in order (label = their Text, optional Image child "Icon") and an optional
/// Panel/Close button. Several wrappers may share one Transform: listeners are set on each Show.
/// </summary>
public class DynamicDialog {
	protected Transform root;
	int shownCount;

	public bool active {
		get { return root.gameObject.activeSelf; }
	}

	public DynamicDialog(Transform root) {
		this.root = root;
	}

	/// <summary>onResult gets the pressed button's index (0 = first) or -1 when closed.</summary>
	public void Show(string title, string body, Action<int> onResult, params string[] buttons) {
		Show(title, body, null, false, onResult, buttons);
	}

	public void Show(string title, string body, Sprite icon, bool isMission, Action<int> onResult, params string[] buttons) {
		Open(title, body, icon, buttons, null, onResult ?? (i => { }));
	}

	public void Show(DraranorMessages.Popup popup) {
		Show(popup, null);
	}

	/// <summary>
	/// Texts go through Translation.Str and "res:" images through Resources. buttons[n] runs its
	/// action and then onResult(n + 1); closing gives onResult(0).
	/// </summary>
	public void Show(DraranorMessages.Popup popup, Action<int> onResult) {
		DraranorMessages.Popup.ButtonInfo[] infos = popup.buttons ?? new DraranorMessages.Popup.ButtonInfo[0];
		Open(Str(popup.head), Str(popup.body), LoadSprite(popup.icon),
			Array.ConvertAll(infos, b => Str(b.label)),
			Array.ConvertAll(infos, b => LoadSprite(b.image)),
			i => {
				if(i >= 0 && infos[i].action != null)
					infos[i].action();
				if(onResult != null)
					onResult(i + 1);
			});
	}

	static string Str(string s) {
		return s == null ? null : Translation.Str(s);
	}

	static Sprite LoadSprite(DraranorMessages.ImageInfo info) {
		if(info == null || info.url == null || !info.url.StartsWith("res:"))
			return null;
		return Resources.Load<Sprite>(info.url.Substring(4));
	}

	/// <summary>
	/// The dialog hides before onPressed(index, or -1 for Close) runs, so a callback may show it
	/// again. The returned press works only while this showing is up.
	/// </summary>
	protected Action<int> Open(string title, string body, Sprite icon, string[] labels, Sprite[] images, Action<int> onPressed) {
		int shown = ++shownCount;
		SetText("Panel/Title", title);
		SetText("Panel/Body", body);
		Image iconImage = root.Get<Image>("Panel/Icon");
		if(iconImage != null) {
			iconImage.sprite = icon;
			iconImage.gameObject.SetActive(icon != null);
		}
		Action<int> press = i => {
			if(shown != shownCount || !active)
				return;
			root.gameObject.SetActive(false);
			onPressed(i);
		};
		Button close = root.Get<Button>("Panel/Close");
		if(close != null)
			close.Set(() => press(-1));
		Button[] buttons = root.Find("Panel/Buttons").GetComponentsInChildren<Button>(true);
		for(int i = 0; i < buttons.Length; i++) {
			int index = i;
			bool used = i < labels.Length;
			buttons[i].gameObject.SetActive(used);
			if(!used)
				continue;
			buttons[i].Set(() => press(index));
			Text label = buttons[i].GetComponentInChildren<Text>(true);
			if(label != null)
				label.text = labels[i] ?? string.Empty;
			Image image = buttons[i].Get<Image>("Icon");
			if(image != null) {
				image.sprite = images == null ? null : images[i];
				image.gameObject.SetActive(image.sprite != null);
			}
		}
		root.gameObject.SetActive(true);
		return press;
	}

	void SetText(string path, string text) {
		Text t = root.Get<Text>(path);
		if(t != null)
			t.SetActiveContent(text);
	}
}
