using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registered popup offers; shows the first one that applies and is off cooldown.
/// </summary>
public static class OfferPopupController {
	public class Offer {
		public string tag;
		public DraranorMessages.Popup popup;
		public Func<bool> condition;
		public int cooldownMinutes;
	}

	static readonly List<Offer> offers = new List<Offer>();

	/// <summary>
	/// Registers an offer; one registered again under the same tag replaces the earlier one.
	/// </summary>
	public static void AddOffer(string tag, DraranorMessages.Popup popup, Func<bool> condition, int cooldownMinutes = 0) {
		offers.RemoveAll(o => o.tag == tag);
		offers.Add(new Offer { tag = tag, popup = popup, condition = condition, cooldownMinutes = cooldownMinutes });
	}

	/// <summary>
	/// Shows the first offer whose cooldown has passed and whose condition holds; the show time is
	/// kept in PlayerPrefs. False when none applies.
	/// </summary>
	public static bool ShowAnOffer(Action<Offer> show) {
		DateTime now = DateTime.UtcNow;
		foreach (Offer o in offers) {
			long last;
			long.TryParse(PlayerPrefs.GetString("offer." + o.tag, "0"), out last);
			if (now < new DateTime(last, DateTimeKind.Utc).AddMinutes(o.cooldownMinutes) || !o.condition()) {
				continue;
			}
			PlayerPrefs.SetString("offer." + o.tag, now.Ticks.ToString());
			show(o);
			return true;
		}
		return false;
	}
}
