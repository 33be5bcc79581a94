/*
 * Registers the game's offer popups with OfferPopupController, each paired with a condition
 * delegate that decides when it may be shown, and runs the rewarded-ad and in-app-purchase flows
 * their buttons start. ShowAnOffer stores the dialog and the interaction and feedback callbacks in
 * static fields, and the button handlers and ad or store callbacks use them later. A purchase goes
 * through StartTransaction, which disables interaction, arms a ten-second timeout and requests
 * payment. OnTransactionUpdate or TimeOut then restores interaction and unsubscribes. Counters in
 * MissionsSystem.Stats, raised by watched ads and by RecordPurchase, decide which tier of each
 * offer becomes eligible.
 */
using System;
using UnityEngine;

public class BrakesOffers {

	// Params

	private const float DISTANCE_PACK_THRESHOLD = 1000;
	private const string OFFERS_DIRECTORY = "res:Common/Offers/Images/";

	// Events

	public static Action<bool> EnableInteraction;
	/// <summary>
	/// Set while a reward ad or purchase is pending. It is cleared by the ad result callbacks, by a
	/// final transaction update, or by the timeout.
	/// </summary>
	public static bool popupRewardOfferQueued = false;

	// Prompt

	private static DynamicDialog popupDialog;
	private static Action<string, bool> OnFeedback;

	// IAP

	private static bool isTransacting = false;
	/// <summary>
	/// Checked by TimeOut after its wait. OnTransactionUpdate clears it so an answered transaction
	/// is not undone by the timeout.
	/// </summary>
	private static bool timeout = false;

	// Setup

	public static bool haveDoubledDistance = false;

	/// <summary>
	/// Registers three escalating offers for one powerup: a free ad offer, then a small pack, then
	/// a large pack. statID builds the stat keys; for example "armor" yields "offer_armor_free",
	/// "offer_armor_small" and "offer_armor_large", matching the keys RecordPurchase writes.
	/// </summary>
	private static void AddPowerupOffers(
		string ID,
		string statID,
		string headerID,
		string freeMsgID,
		string paidMsgID,
		Action<string, int> onAdReward,
		Func<int> getCurrentPowerupsCount,
		string smlPackID,
		string lrgPackID,
		string img
	) {

		Func<int> getpwcount = getCurrentPowerupsCount;

		string statFreeID = "offer_" + statID + "_free";
		string statSmallID = "offer_" + statID + "_small";
		string statLargeID = "offer_" + statID + "_large";

		DraranorMessages.Popup popup;
		Func<bool> condition;

		popup = new DraranorMessages.Popup();
		popup.head = "t9n:offerwall." + headerID;
		popup.body = "t9n:offerwall." + freeMsgID + ".desc";
		popup.icon = new DraranorMessages.ImageInfo(OFFERS_DIRECTORY + img, true);
		popup.buttons = new DraranorMessages.Popup.ButtonInfo[] {
			new DraranorMessages.Popup.ButtonInfo(new DraranorMessages.ImageInfo(OFFERS_DIRECTORY + "ad",true), delegate {
				// The free stat is counted only when a video was actually shown, so with no ad
				// available the free offer stays eligible. The 20 becomes rewardAmount and is used
				// as the powerup's ad duration.
				if (ShowPopupRewardAd(onAdReward, "Home_Screen", "Seconds", 20))
					IncrementStat(statFreeID);
			}),
		};
		condition = delegate {
			// The free offer remains eligible until its ad has been watched once.
			return GetStat(statFreeID) < 1;
		};
		OfferPopupController.AddOffer(ID + ".free", popup, condition);

		popup = new DraranorMessages.Popup();
		popup.head = "t9n:offerwall." + headerID;
		popup.body = "t9n:offerwall." + paidMsgID + ".desc";
		popup.icon = new DraranorMessages.ImageInfo(OFFERS_DIRECTORY + img, true);
		popup.buttons = new DraranorMessages.Popup.ButtonInfo[] {
			new DraranorMessages.Popup.ButtonInfo("t9n:startscreen.powerups.buy", delegate {
				StartTransaction(smlPackID);
			}),
			new DraranorMessages.Popup.ButtonInfo("t9n:common.shop", GoToShop),
		};
		// Eligible after the free ad or a small purchase, with none of this powerup left and
		// distance under the threshold. For example, free ad watched, 0 powerups and 400 travelled
		// gives true.
		condition = delegate {
			return
				(GetStat(statFreeID) + GetStat(statSmallID)) > 0
				&& getpwcount() <= 0
				&& GameData.travelledDistance < DISTANCE_PACK_THRESHOLD;
		};
		OfferPopupController.AddOffer(ID + ".sml", popup, condition);

		popup = new DraranorMessages.Popup();
		popup.head = "t9n:offerwall." + headerID;
		popup.body = "t9n:offerwall." + paidMsgID + ".desc";
		popup.icon = new DraranorMessages.ImageInfo(OFFERS_DIRECTORY + img, true);
		popup.buttons = new DraranorMessages.Popup.ButtonInfo[] {
			new DraranorMessages.Popup.ButtonInfo("t9n:startscreen.powerups.buy", delegate {
				StartTransaction(lrgPackID);
			}),
			new DraranorMessages.Popup.ButtonInfo("t9n:common.shop", GoToShop),
		};
		// Needs a recorded small or large purchase, zero powerups and distance above the
		// threshold. For example, one small pack bought, 0 powerups and 1500 travelled gives true.
		condition = delegate {
			return
				(GetStat(statSmallID) + GetStat(statLargeID)) > 0
				&& getpwcount() <= 0
				&& GameData.travelledDistance > DISTANCE_PACK_THRESHOLD;
		};
		OfferPopupController.AddOffer(ID + ".lrg", popup, condition);
	}

	/// <summary>
	/// True once the total distance reaches the furthest distance in the theme map database.
	/// </summary>
	private static bool MapComplete() { return GameData.GetTravelledDistanceTotal() >= ThemeMapDatabase.instance.GetFurthestDistance(); }

	public static void Setup() {

		DraranorMessages.Popup popup;
		System.Func<bool> condition;

		popup = new DraranorMessages.Popup();
		popup.head = "t9n:offerwall.christmaspack";
		popup.body = "t9n:offerwall.christmaspack.desc";
		popup.icon = new DraranorMessages.ImageInfo(OFFERS_DIRECTORY + "christmas", true);
		popup.buttons = new DraranorMessages.Popup.ButtonInfo[] {
			new DraranorMessages.Popup.ButtonInfo("t9n:popup.showme", delegate {
				// The pack screen opens after 0.1 s, and only if a pack handler is registered at
				// that moment.
				Global.After(new WaitForSeconds(0.1f), delegate {
					if (AllPacksScreen.handleOpenPack != null) {
						AllPacksScreen.handleOpenPack("pack.christmas3");
					}
				});
			}),
		};
		condition = delegate {
			return SeasonsBase.Get("Christmas").active;
		};
		OfferPopupController.AddOffer("christmaspack", popup, condition, 240);

		AddPowerupOffers(
			"boostwithlives",
			"armor",
			"boostwithlives",
			"boostwithlives",
			"boostwithlives",
			OnArmorAdResult,
			GameData.GetTotalArmorCount,
			"fb.armor.1",
			"fb.armor.2",
			"armor"
		);

		AddPowerupOffers(
			"shield",
			"shield",
			"shield.1",
			"shield.1",
			"shield.2",
			OnShieldAdResult,
			GameData.GetTotalShieldCount,
			"fb.shield.1",
			"fb.shield.2",
			"shield"
		);

		AddPowerupOffers(
			"lmgs",
			"lmg",
			"lmgs.1",
			"lmgs.1",
			"lmgs.2",
			OnLMGAdResult,
			GameData.GetTotalLMGCount,
			"fb.mguns.1",
			"fb.mguns.2",
			"lmg"
		);

		AddPowerupOffers(
			"missiles",
			"missiles",
			"missiles.1",
			"missiles.1",
			"missiles.2",
			OnMissileAdResult,
			GameData.GetTotalRocketCount,
			"fb.rockets.1",
			"fb.rockets.2",
			"missile"
		);

		popup = new DraranorMessages.Popup();
		popup.head = "t9n:offerwall.powerups.pack.1";
		popup.body = "t9n:offerwall.powerups.pack.1.desc";
		popup.icon = new DraranorMessages.ImageInfo(OFFERS_DIRECTORY + "megapack", true);
		popup.buttons = new DraranorMessages.Popup.ButtonInfo[] {
			new DraranorMessages.Popup.ButtonInfo("t9n:startscreen.powerups.buy", delegate {
				StartTransaction("fb.multipickup.1");
			}),
			new DraranorMessages.Popup.ButtonInfo("t9n:common.shop", GoToShop),
		};
		// Counts how many of the four free powerup ads were watched. For example, armor 1 + shield
		// 1 = 2 passes, provided every powerup count totals zero and distance is under the
		// threshold.
		condition = delegate {
			return
				GetStat("offer_armor_free") +
				GetStat("offer_shield_free") +
				GetStat("offer_lmg_free") +
				GetStat("offer_missiles_free") >= 2
				&& GameData.GetTotalArmorCount()
				+ GameData.GetTotalShieldCount()
				+ GameData.GetTotalLMGCount()
				+ GameData.GetTotalRocketCount() <= 0
				&& GameData.travelledDistance < DISTANCE_PACK_THRESHOLD;
		};

		OfferPopupController.AddOffer("powerups.pack.sml", popup, condition);


		popup = new DraranorMessages.Popup();
		popup.head = "t9n:offerwall.powerups.pack.1";
		popup.body = "t9n:offerwall.powerups.pack.1.desc";
		popup.icon = new DraranorMessages.ImageInfo(OFFERS_DIRECTORY + "megapack", true);
		popup.buttons = new DraranorMessages.Popup.ButtonInfo[] {
			new DraranorMessages.Popup.ButtonInfo("t9n:startscreen.powerups.buy", delegate {
				StartTransaction("fb.multipickup.3");
			}),
			new DraranorMessages.Popup.ButtonInfo("t9n:common.shop", GoToShop),
		};
		// Requires a megapack purchase, which RecordPurchase records for fb.multipickup.1 or
		// fb.multipickup.3.
		condition = delegate {
			return
				(GetStat("offer_megapack_small") + GetStat("offer_megapack_large")) > 0
				&& GameData.GetTotalArmorCount()
				+ GameData.GetTotalShieldCount()
				+ GameData.GetTotalLMGCount()
				+ GameData.GetTotalRocketCount() <= 0
				&& GameData.travelledDistance > DISTANCE_PACK_THRESHOLD;
		};

		OfferPopupController.AddOffer("powerups.pack.lrg", popup, condition);

		popup = new DraranorMessages.Popup();
		popup.head = "t9n:offerwall.reward.doublemiles.1";
		popup.body = "t9n:offerwall.reward.doublemiles.1.desc";
		popup.icon = new DraranorMessages.ImageInfo(OFFERS_DIRECTORY + "miles", true);
		popup.buttons = new DraranorMessages.Popup.ButtonInfo[] {
			new DraranorMessages.Popup.ButtonInfo(new DraranorMessages.ImageInfo(OFFERS_DIRECTORY + "ad",true), delegate {
				ShowPopupRewardAd(OnDistanceAdResult, "distance_reward", "distance_reward", 1);
			}),
		};
		// Offered only before the map is complete, past the threshold distance, and once the
		// "offer_faily_mile_club" stat is above zero.
		condition = delegate {
			return
			  !MapComplete()
				&& GameData.travelledDistance > DISTANCE_PACK_THRESHOLD
				&& GetStat("offer_faily_mile_club") > 0;
		};

		OfferPopupController.AddOffer("doublemiles", popup, condition);

		// Builds one offer per step between consecutive tiers: offer i shows the value tiers[i +
		// 1]. A tier array of n values therefore yields n - 1 offers. Because tags holds five
		// product ids, tiers may hold at most six values.
		float[] tiers = ShopItemDataSet.instance.flyerMileTiers;
		for (int i = 0; i < tiers.Length - 1; ++i) {

			// A per-iteration copy. Without it, every closure would capture the single shared loop
			// variable and see its final value.
			int tier = i;
			popup = new DraranorMessages.Popup();
			popup.head = tier == 0 ? "t9n:offerwall.milesclub.2" : "t9n:offerwall.milesclub.1";
			string[] tags = new string[]{
				"fb.distance.1",
				"fb.distance.2",
				"fb.distance.3",
				"fb.distance.6",
				"fb.distance.7",
			};
			popup.body = Translation.Format(tags[tier], tiers[tier + 1]);
			popup.icon = new DraranorMessages.ImageInfo(OFFERS_DIRECTORY + "miles", true);
			popup.buttons = new DraranorMessages.Popup.ButtonInfo[] {
				new DraranorMessages.Popup.ButtonInfo("t9n:popup.sure", delegate { StartTransaction(tags[tier]); }),
				new DraranorMessages.Popup.ButtonInfo("t9n:common.shop", GoToShop),
			};
			// These conditions always return false, so these offers are never selected by
			// condition.
			condition = delegate {
				return false;
			};
			OfferPopupController.AddOffer("failymilesclub." + (tier + 1).ToString(), popup, condition);
		}

		popup = new DraranorMessages.Popup();
		popup.head = "t9n:offerwall.removeads.1";
		popup.body = "t9n:offerwall.removeads.1.desc";
		popup.icon = new DraranorMessages.ImageInfo(OFFERS_DIRECTORY + "noads", true);
		// The purchase request starts 0.1 s after the button press.
		popup.buttons = new DraranorMessages.Popup.ButtonInfo[] {
			new DraranorMessages.Popup.ButtonInfo("t9n:popup.sure", delegate { Global.After(new WaitForSeconds(0.1f), delegate { StartTransaction("rider.removeads"); }); }),
		};
		condition = delegate {
			return !GameData.HasPaidToRemoveAds();
		};

		OfferPopupController.AddOffer("removeads", popup, condition, 240);
	}

	/// <summary>
	/// Stores the caller's dialog and callbacks for the handlers, then returns whatever the
	/// controller reports from trying to show an offer.
	/// </summary>
	public static bool ShowAnOffer(DynamicDialog popupDialog, Action<string, bool> OnFeedback, Action<bool> EnableInteraction) {

		BrakesOffers.EnableInteraction = EnableInteraction;
		BrakesOffers.popupDialog = popupDialog;
		BrakesOffers.OnFeedback = OnFeedback;

		return OfferPopupController.ShowAnOffer(ShowOffer);
	}

	/// <summary>
	/// When no rewarded video is available, it returns false and changes nothing. Otherwise it
	/// disables interaction and mutes the game. The reward callback re-enables interaction later,
	/// and OnAdClosed unmutes.
	/// </summary>
	private static bool ShowPopupRewardAd(Action<string, int> onReward, string placement, string reward, int count) {

		if (AdMediation.IsRewardedVideoAvailable()) {

			EnableInteraction(false);
			GameManager.MuteGame();
			AdMediation.ShowRewardedVideo(onReward, OnAdClosed, placement, reward, count);
			popupRewardOfferQueued = true;
			return true;
		}
		return false;
	}

	private static void OnShieldAdResult(string rewardName, int rewardAmount) { OnPowerupAdResult(Vehicle.Ability.Shield, rewardAmount); }
	private static void OnArmorAdResult(string rewardName, int rewardAmount) { OnPowerupAdResult(Vehicle.Ability.Armor, rewardAmount); }
	private static void OnMissileAdResult(string rewardName, int rewardAmount) { OnPowerupAdResult(Vehicle.Ability.Missiles, rewardAmount); }
	private static void OnLMGAdResult(string rewardName, int rewardAmount) { OnPowerupAdResult(Vehicle.Ability.LMG, rewardAmount); }

	/// <summary>
	/// Interaction and the queued flag are restored whatever the outcome. Only a positive amount
	/// grants the powerup, using the amount as its ad duration, and delays the next interstitial.
	/// </summary>
	private static void OnPowerupAdResult(Vehicle.Ability ability, int rewardAmount) {

		EnableInteraction(true);
		popupRewardOfferQueued = false;

		if (rewardAmount > 0) {

			GameManager.DelayInterstitialAd();

			GameManager.instance.playerVehicle.abilityManager.SetAdDuration(ability, rewardAmount);

			if (OnFeedback != null) {
				// An ability outside the four cases leaves the tag empty.
				string tag = string.Empty;
				switch (ability) {
					case Vehicle.Ability.Armor: tag = "gameoverscreen.armorready"; break;
					case Vehicle.Ability.Shield: tag = "gameoverscreen.shieldready"; break;
					case Vehicle.Ability.Missiles: tag = "gameoverscreen.missilesready"; break;
					case Vehicle.Ability.LMG: tag = "gameoverscreen.lmgready"; break;
				}
				OnFeedback(Translation.Get(tag), true);
			}
		}
	}

	private static void OnCoinAdResult(string rewardName, int rewardAmount) {

		EnableInteraction(true);
		popupRewardOfferQueued = false;

		// A zero or negative amount grants nothing.
		if (rewardAmount > 0) {

			GameManager.DelayInterstitialAd();

			GameData.AddCoinsByAd(rewardAmount);
			CoinBlinger.instance.SpawnBling(Vector3.zero, rewardAmount);
		}
	}

	private static void OnDistanceAdResult(string rewardName, int rewardAmount) {

		EnableInteraction(true);
		popupRewardOfferQueued = false;

		if (rewardAmount > 0) {

			GameManager.DelayInterstitialAd();

			// Doubles the run by adding the current travelled distance again, so 1200 travelled
			// credits another 1200. A fixed 25 coins is also granted, and the result is saved.
			GameData.AddDistanceFromAds(GameData.travelledDistance);

			haveDoubledDistance = true;

			var coins = 25;

			GameData.AddCoinsByAd(coins);

			GameData.Save(false);

			CoinBlinger.instance.SpawnBling(new Vector3(0, 0, 0), coins);

			if (OnFeedback != null) {
				OnFeedback(Translation.Get("common.distancedoubled"), true);
			}
		}
	}

	private static void OnAdClosed() {

		GameManager.UnmuteGame();
	}

	/// <summary>
	/// Subscribes before showing so a purchase started from a button receives store updates. On
	/// dismissal, the handler is removed only when no transaction is running; otherwise
	/// OnTransactionUpdate or TimeOut removes it. Index 0 means closed, and button indices are
	/// offset by one for analytics.
	/// </summary>
	private static void ShowOffer(OfferPopupController.Offer offer) {

		StoreManager.TransactionUpdateEvent += OnTransactionUpdate;

		DateTime popupCreated = DateTime.UtcNow;
		popupDialog.Show(offer.popup, delegate (int index) {
			if (!isTransacting) {
				StoreManager.TransactionUpdateEvent -= OnTransactionUpdate;
			}
			Analytics.PopupOfferDismissed(offer.tag, index > 0 ? offer.popup.buttons[index - 1].label : "closed", index > 0, (int) (DateTime.UtcNow - popupCreated).TotalSeconds);
		});
	}

	/// <summary>
	/// A missing key leaves val at 0. The long is truncated to int.
	/// </summary>
	private static int GetStat(string key) {
		long val = 0;
		MissionsSystem.Stats.TryGetValue(key, out val);
		return (int) val;
	}

	/// <summary>
	/// Delegates to BrakesMissions.AddStat with the key.
	/// </summary>
	private static void IncrementStat(string key, int value = 1) { BrakesMissions.AddStat(key); }

	/// <summary>
	/// Maps a product id to its "offer_&lt;powerup&gt;_&lt;size&gt;" stat, which feeds the pack
	/// conditions. Ids with no match, such as fb.distance ones, record nothing.
	/// </summary>
	public static void RecordPurchase(string product_id) {

		string key = string.Empty;
		if (DraranorString.Compare(product_id, "fb.armor.1")) { key = "offer_armor_small"; }
		else if (DraranorString.Compare(product_id, "fb.armor.2")) { key = "offer_armor_large"; }
		else if (DraranorString.Compare(product_id, "fb.mguns.1")) { key = "offer_lmg_small"; }
		else if (DraranorString.Compare(product_id, "fb.mguns.2")) { key = "offer_lmg_large"; }
		else if (DraranorString.Compare(product_id, "fb.rockets.1")) { key = "offer_missiles_small"; }
		else if (DraranorString.Compare(product_id, "fb.rockets.2")) { key = "offer_missiles_large"; }
		else if (DraranorString.Compare(product_id, "fb.shield.1")) { key = "offer_shield_small"; }
		else if (DraranorString.Compare(product_id, "fb.shield.2")) { key = "offer_shield_large"; }
		else if (DraranorString.Compare(product_id, "fb.multipickup.1")) { key = "offer_megapack_small"; }
		else if (DraranorString.Compare(product_id, "fb.multipickup.3")) { key = "offer_megapack_large"; }

		if (!String.IsNullOrEmpty(key)) {
			IncrementStat(key);
		}
	}


	// IAP

	private static void StartTransaction(string product_id) {

		isTransacting = true;

		EnableInteraction(false);

		// Each call starts another timeout coroutine, all sharing the same timeout flag.
		Global.instance.StartCoroutine(TimeOut());

		StoreManager.RequestProductPayment(product_id);

		popupRewardOfferQueued = true;
	}

	private static void GoToShop() {

		Global.After(new WaitForSecondsRealtime(0.1f), delegate {
			HUDManager.instance.GoToScreen(HUDManager.Screen.IAPShop);
		});
	}

	/// <summary>
	/// Waits 10 real seconds, unaffected by time scale. If no final update has cleared the flag, it
	/// restores interaction and unsubscribes, abandoning the wait for the store.
	/// </summary>
	private static System.Collections.IEnumerator TimeOut() {

		timeout = true;

		yield return new WaitForSecondsRealtime(10);

		if (timeout) {
			isTransacting = false;
			EnableInteraction(true);
			popupRewardOfferQueued = false;
			StoreManager.TransactionUpdateEvent -= OnTransactionUpdate;
		}
	}

	private static void OnTransactionUpdate(string productIdentifier, StoreManager.SKPaymentTransactionState state) {

		// Purchasing is an intermediate state, so the timeout stays armed and the handler stays
		// subscribed.
		if (state == StoreManager.SKPaymentTransactionState.Purchasing) {	return; }

		isTransacting = false;
		EnableInteraction(true);
		timeout = false;
		StoreManager.TransactionUpdateEvent -= OnTransactionUpdate;
		popupRewardOfferQueued = false;

		switch (state) {
			case StoreManager.SKPaymentTransactionState.Deferred: return;
			case StoreManager.SKPaymentTransactionState.Purchased: {
					// Only a completed distance purchase shows the map update: interaction is off
					// during a 1.5 s wait and a 0.25 s fade, then restored.
					if (DraranorString.StartsWith(productIdentifier, "fb.distance.")) {
						EnableInteraction(false);
						Global.After(new WaitForSeconds(1.5f), delegate {
							Fader.instance.FadeOut(0.25f, true, () => {
								EnableInteraction(true);
								WorldMap.instance.ShowDistanceUpdate();
							});
						});
					}
					return;
				}
			case StoreManager.SKPaymentTransactionState.Failed: return;
			case StoreManager.SKPaymentTransactionState.Canceled: return;
		
		}

	}
}
