/*
 * Keeps a set of buttons in step with DraranorMessages.notifications. Update compares that list
 * with the copy it last built, and Rebuild replaces every button whenever they differ. Each button
 * taps through Tap. EnableInteraction sets whether the buttons respond, and buttons built later
 * keep that setting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists DraranorMessages.notifications as copies of the template child "Template" (a Button with
/// Text children "Title", "Sub" and an Image child "Icon"). A tap runs onTap and drops the
/// notification unless it persists.
/// </summary>
public class NotificationArea : MonoBehaviour {
	Transform template;
	/// <summary>
	/// These are the notifications in the order their buttons were made, parallel to items. Update
	/// compares against this list.
	/// </summary>
	readonly List<DraranorMessages.Notification> shown = new List<DraranorMessages.Notification>();
	readonly List<GameObject> items = new List<GameObject>();
	bool interactable = true;

	public bool empty {
		get { return DraranorMessages.notifications.Count == 0; }
	}

	void Awake() {
		template = transform.Find("Template");
		// The template is hidden so only its copies show. Each copy is activated once it has been
		// filled.
		template.gameObject.SetActive(false);
	}

	void Update() {
		List<DraranorMessages.Notification> list = DraranorMessages.notifications;
		bool same = list.Count == shown.Count;
		// The lists count as the same only with the same count and the same object at each index.
		// Any reorder, or a new object with equal content, rebuilds everything.
		for(int i = 0; same && i < list.Count; i++)
			same = list[i] == shown[i];
		if(!same)
			Rebuild();
	}

	void Rebuild() {
		foreach(GameObject item in items)
			Destroy(item);
		items.Clear();
		shown.Clear();
		foreach(DraranorMessages.Notification n in DraranorMessages.notifications) {
			DraranorMessages.Notification note = n;
			Transform t = Instantiate(template, transform);
			t.Get<Text>("Title").text = Translation.Str(n.title ?? string.Empty);
			t.Get<Text>("Sub").text = Translation.Str(n.sub ?? string.Empty);
			Image icon = t.Get<Image>("Icon");
			// Only icons with a res: prefix are shown. The text after the four-character prefix is
			// the Resources path, so res:Icons/Gift loads Icons/Gift.
			icon.gameObject.SetActive(n.icon.url != null && n.icon.url.StartsWith("res:"));
			if(icon.gameObject.activeSelf) {
				icon.sprite = Resources.Load<Sprite>(n.icon.url.Substring(4));
				icon.color = n.icon.color;
			}
			Button b = t.GetComponent<Button>();
			// New buttons take the current interaction state, so a rebuild does not switch them
			// back on.
			b.interactable = interactable;
			b.Set(() => Tap(note));
			t.gameObject.SetActive(true);
			items.Add(t.gameObject);
			shown.Add(n);
		}
	}

	void Tap(DraranorMessages.Notification n) {
		if(n.onTap != null)
			n.onTap();
		// Removing the notification changes the list, so the next Update rebuilds the buttons.
		if(!n.persist)
			DraranorMessages.RemoveNotification(n.id);
	}

	public void EnableInteraction(bool enable) {
		interactable = enable;
		foreach(GameObject item in items)
			item.GetComponent<Button>().interactable = enable;
	}
}
