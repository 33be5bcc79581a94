// Stand-in for the maker's messaging SDK: in-game popups and the main-menu notification list.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Nothing is drawn or posted here: a popup appears only if a showPopup listener draws it, and
/// notifications live only in the static list, matched by ordinal id equality.
/// </summary>
public static class DraranorMessages {
	/// <summary>url "res:path" = Resources path; text starting "t9n:" is a translation key.</summary>
	public class ImageInfo {
		public string url;
		public bool sdf;
		public Color color = Color.white;

		public ImageInfo() {
		}

		public ImageInfo(string url, bool sdf) {
			this.url = url;
			this.sdf = sdf;
		}
	}

	public class Popup {
		public class ButtonInfo {
			public string label;
			public Action action;
			public ImageInfo image;

			public ButtonInfo() {
			}

			public ButtonInfo(string label, Action action) {
				this.label = label;
				this.action = action;
			}

			public ButtonInfo(ImageInfo image, Action action) {
				this.image = image;
				this.action = action;
			}
		}

		public string head, body;
		public ImageInfo icon = new ImageInfo();
		public ButtonInfo[] buttons;
	}

	public class Notification {
		public string id, title, sub;
		public ImageInfo icon = new ImageInfo();
		public bool persist;
		public Action onTap;
	}

	public static event Action<Popup> showPopup;
	public static readonly List<Notification> notifications = new List<Notification>();

	public static void ShowPopup(Popup popup) {
		Console.Error.WriteLine("[DraranorMessages] popup " + popup.head);
		showPopup?.Invoke(popup);
	}

	/// <summary>Replaces a notification with the same id.</summary>
	public static void AddNotification(Notification notification) {
		notifications.RemoveAll(n => n.id == notification.id);
		notifications.Add(notification);
		Console.Error.WriteLine("[DraranorMessages] notification " + notification.id + ": " + notification.title);
	}

	public static void RemoveNotification(string id) {
		int removed = notifications.RemoveAll(n => n.id == id);
		Console.Error.WriteLine("[DraranorMessages] notification " + id + (removed > 0 ? " removed" : " not shown"));
	}
}
