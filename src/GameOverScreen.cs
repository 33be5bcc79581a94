/*
 * Runs the results screen shown when a run ends. Awake wires the buttons, dialogs and banners
 * once. Each OnEnable subscribes to mission, coin, store and pack events and starts UpdateState, a
 * coroutine that moves through None, Revive, Missions and Main. None records what kind of replay
 * the run was. Revive may offer a paid revive that restarts the run. Missions waits for mission
 * and rank-up popups to finish. Main reports the score and fills the banners and the share menu.
 * Ads, purchases and restarts turn interaction off through the CanvasGroup, and their callbacks
 * turn it back on. Replay sharing is a chain of HTTP callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using MiniJSON;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class GameOverScreen : MonoBehaviour
{
	/// <summary>
	/// Raised from OnEnable each time the screen is shown, before any state is processed.
	/// </summary>
	public static event Action onDisplayed;

	/// <summary>
	/// True once a confirmed upload has stored a share URL, so later share requests reuse it
	/// instead of uploading again.
	/// </summary>
	private bool alreadyHasShareURL {
		get {
			return !string.IsNullOrEmpty(replayShareURL);
		}
	}

	private void Awake() {
		AdMediation.GetRewardAmount("DefaultRewardedVideo", 0);

		// Read only once, in Awake. Later enables of the same object keep this value even when the
		// replay manager's state has changed.
		allowReplaysAndChallenges = BrakesReplayManager.RecordingReplay() ||
									BrakesReplayManager.ChallengingReplay() ||
									BrakesReplayManager.PlayingReplay();

		distanceLabel = transform.Find("Distances/Last").GetComponent<Text>();
		bestDistanceLabel = transform.Find("Distances/Best").GetComponent<Text>();
		bestDistanceReward = transform.Find("Distances/BestDistanceReward").gameObject;

		Button compassBtn = transform.Find("Compass").GetComponent<Button>();
		compassBtn.gameObject.SetActive(MissionsSystem.Allowed());
		compassBtn.onClick.AddListener(() => {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			HUDManager.instance.GoToScreen(HUDManager.Screen.Missions);
		});

		Button replayBtn = transform.Find("Replay").GetComponent<Button>();
		// The listener is added only when replays are allowed, and the button is hidden otherwise,
		// so a hidden button never has a handler.
		if(allowReplaysAndChallenges)
			replayBtn.onClick.AddListener(ViewReplay);

		replayBtn.gameObject.SetActive(allowReplaysAndChallenges);

		Transform bottomRow = transform.Find("BottomRowButtons");

		Button homeButton = bottomRow.Find("Home").GetComponent<Button>();
		homeButton.onClick.AddListener(() => {
			Restart(false);
		});

		Button ghostChallengeBtn = bottomRow.Find("GhostChallenge").GetComponent<Button>();
		if(allowReplaysAndChallenges)
			ghostChallengeBtn.onClick.AddListener(RaceLastGhost);

		ghostChallengeBtn.gameObject.SetActive(allowReplaysAndChallenges);

		Button iapBtn = bottomRow.Find("IAP").GetComponent<Button>();
		// The IAP button and the powerup restart variant are always hidden here. Only the plain
		// Restart button stays visible in the bottom row.
		iapBtn.gameObject.SetActive(false);

		Transform restart = bottomRow.Find("Restart");
		bottomRow.Find("RestartPowerups").gameObject.SetActive(false);

		restart.gameObject.SetActive(true);

		restartBtn = restart.GetComponent<Button>();
		restartBtn.onClick.AddListener(() => {
			Restart(true);
		});

		shareBtnObj = transform.Find("Share").gameObject;

		fader = transform.Find("Fader").gameObject;
		fader.SetActive(false);

		fadeInAnimator = GetComponent<Animator>();

		Transform leaderboard = transform.Find("Leaderboard");
		gpgLeaderboardImage = leaderboard.Find("GPGLeaderboard").gameObject;
		gpgSignInImage = leaderboard.Find("GPGSignIn").gameObject;

		leaderboard.Find("Image").gameObject.SetActive(false);

		Button gpgBtn = leaderboard.GetComponent<Button>();

		// When the user is not signed in, a tap starts a sign-in only if the previous sign-in has
		// completed. While one is still running, the tap just plays the sound. When the user is
		// signed in, the leaderboard opens.
		gpgBtn.onClick.AddListener(() => {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
			if(GameCenter_GPGSManager.UserSignedIn == false) {
				if(GameCenter_GPGSManager.UserSignInComplete)
					GameCenter_GPGSManager.SignIn();
			}
			else
				Leaderboards.Show(LEADERBOARD_ID);
		});

		presentNextRewardText = transform.Find("Present/Text").GetComponent<Text>();

		// These two four-button rows are what RefreshButtonsForNavigation links for the gamepad
		// and hands to the banners. Array order is the order passed to LinkButtonsHorizontally.
		bottomRowOfButtons = new Button[4] {
			homeButton,
			shareBtnObj.GetComponent<Button>(),
			ghostChallengeBtn,
			restartBtn
		};

		topRowOfButtons= new Button[4] {
			iapBtn,
			compassBtn,
			gpgBtn,
			replayBtn
		};

		Gamepad.SetFirstButtonForNavigation(restartBtn);

		// Unlike the other dialogs, this one is found under the parent transform rather than under
		// this screen.
		dynamicDialog = new DynamicDialog(transform.parent.Find("DynamicDialog"));
		popupRewardDialog = new DynamicDialog(transform.Find("PopupOfferDialog"));
		reviveDialog = new TimedDynamicDialog(transform.Find("ReviveDialog"));
		missionSystemDialog = new DynamicDialog(transform.Find("MissionCompletePopup"));
		retryGhostDialog = transform.Find("RetryGhostPopup").GetComponent<PopupDialog>();

		banners = GetComponentInChildren<BannerSystem>(true);
		// When the banners change, gamepad links are rebuilt so that focus can reach newly shown
		// banner buttons.
		banners.onRefresh = RefreshButtonsForNavigation;

		transactionStatusObj = transform.Find("TransactionStatus").gameObject;
		transactionStatusText = transactionStatusObj.transform.Find("Text").GetComponent<Text>();

		allPacksScreen = transform.parent.Find("AllPacksScreen").GetComponent<AllPacksScreen>();
	}

	/// <summary>
	/// Every subscription here is removed in OnDisable. The state field survives disable, so a
	/// later enable resumes UpdateState from wherever it stopped.
	/// </summary>
	private void OnEnable() {
		CoinBlinger.onFinishedBling += EvaluatePrizeBanner;
		MissionsSystem.onMissionCompleteNotification += MissionCompleted;
		MissionsSystem.onRankUpNotification += OnRankUp;
		BrakesMissions.onAddMissionCoins += MissionCoinsAwarded;

		StoreManager.TransactionUpdateEvent += OnTransactionUpdate;

		AllPacksScreen.handleOpenPack += GoToPack;

		if(onDisplayed != null)
			onDisplayed();

		// When the screen was not reached from the Crashed screen, the fade-in animation jumps to
		// its end (normalized time 1) and the screen appears fully at once.
		if(HUDManager.instance.GetLastScreen() != HUDManager.Screen.Crashed)
			GetComponent<Animator>().Play("GameOverScreenIn", 0, 1);

		bestDistanceReward.SetActive(false);
		GameManager.gameOver = true;

		StartCoroutine(UpdateState());
	}

	/// <summary>
	/// The steps of UpdateState, in order. None means the results of a new run have not been
	/// processed yet.
	/// </summary>
	public enum State
	{
		None,

		Revive,
		Missions,
		Main
	}

	/// <summary>
	/// Kept across enable and disable. It returns to None only when a revive is taken, so the next
	/// game over starts fresh.
	/// </summary>
	private State state = State.None;

	/// <summary>
	/// A stack, so popups that wait are shown last-in, first-out. If A, B and C arrive while a
	/// dialog is open, C shows after it closes, then B, then A.
	/// </summary>
	private Stack<MissionSystemUpdateStub> missionUpdateQueue = new Stack<MissionSystemUpdateStub>();
	private struct MissionSystemUpdateStub
	{
		public string description;
		public Sprite icon;
		public bool isMission;
		public Action onReward;

		public MissionSystemUpdateStub(MissionsSystem.CompletionStubContainer stub, bool isMission) {
			this.description = stub.desc;
			this.isMission = isMission;
			this.onReward = stub.onComplete;
			// The icon is always null here, so mission dialogs get no sprite from this
			// constructor.
			this.icon = null;
		}
	}

	/// <summary>
	/// Snapshots taken in the None step. The Main step and the banners read these instead of
	/// querying the replay manager again after NotifyOnGameEnd.
	/// </summary>
	private bool wasRecordingReplay = false;
	private bool wasWatchingReplay = false;
	private bool wasChallengingReplay = false;

	private Text presentNextRewardText;
	private Text distanceLabel;
	private Text bestDistanceLabel;
	private bool gotMilestone = false;
	private bool earnedDistanceReward = false;
	private float totalDistanceLastRound;
	private float travelledDistanceLastRound;
	private float thrownDistanceLastRound;

	private Button[] bottomRowOfButtons;
	private Button[] topRowOfButtons;
	private GameObject bestDistanceReward;
	private bool scoreReported = false;
	/// <summary>
	/// Set the first time Main is reached. Later passes only refresh the prize banner and the
	/// focus. While it is set, ShouldOfferRevive refuses another revive offer.
	/// </summary>
	private bool hasBeenEnabled = false;
	private bool bestDistanceAwarded = false;

	/// <summary>
	/// 20 coins. The same value is the revive price, the new-best bonus and the default reward
	/// amount passed to the ad calls.
	/// </summary>
	private const int COINS_FOR_REVIVE = 20;

	private GameObject gpgLeaderboardImage;
	private GameObject gpgSignInImage;
	private GameObject fader;
	private const string LEADERBOARD_ID = "failyleaderboard";
	private DynamicDialog dynamicDialog;
	private DynamicDialog popupRewardDialog;
	private PopupDialog retryGhostDialog;
	private TimedDynamicDialog reviveDialog;
	/// <summary>
	/// Static, so it outlives this screen. While it is true, the Revive step shows a rewarded ad
	/// instead of the coin popup. It is cleared only when an ad actually starts.
	/// </summary>
	private static bool reviveAdQueued;
	private const float REVIVE_CHANCE = 0.5f;
	/// <summary>
	/// 10 seconds. It is both the revive popup's countdown and the store-lookup timeout in TimeOut.
	/// </summary>
	private const float REVIVE_TIMEOUT = 10;
	/// <summary>
	/// When true, ShouldOfferRevive skips its distance checks. It is cleared after a revive and
	/// when Main is first set up.
	/// </summary>
	public static bool forceReviveOffer = false;
	/// <summary>
	/// Reset to 0 on a revive or a decline, incremented after each Revive step, and no offer is
	/// made while it is 0. After a revive the restarted run skips the increment, so the next game
	/// over sees 0 and offers nothing. After a decline the same pass raises it back to 1, so the
	/// next run can offer again.
	/// </summary>
	private static int timesSinceLastRevive = 1;
	private bool allowReplaysAndChallenges = false;

	private PowerupSelectScreen.ActivePowerupDisplay activePowerupDisplay;

	private DynamicDialog missionSystemDialog;

	private BannerSystem banners;
	private BannerSystem.Banner prizeBanner, removeAdsbanner, earnCoinsBanner, mapBanner, lmgBanner, shieldBanner, missileBanner;

	private Transform shareMenuRoot;
	private PopupDialog shareMenuPopup;
	private GameObject shareBtnObj;
	string replayShareURL, replayShareSubject, replayShareBody;

	private bool viewedMap = false;
	private Button restartBtn;

	private GameObject transactionStatusObj;
	private Text transactionStatusText;
	private AllPacksScreen allPacksScreen;
	private float timeTillNavigationRefresh;
	private Animator fadeInAnimator;

	/// <summary>
	/// Carries the text, the link and the analytics tag for a cross-promotion banner. Both
	/// constructors pass the game name through the localized format string.
	/// </summary>
	private struct GamePromoData
	{
		public string name;
		public string url;
		public string analyticsTag;

		public GamePromoData(string name, string urlGP, string urlIOS, string analyticsTag) {
			this.name 		  = Translation.Format("common.tryourothergame", name);
			this.url 		  = "https://play.google.com/store/apps/details?id=com.melrerix." + urlGP;
			this.analyticsTag = analyticsTag;
		}
		public GamePromoData(string name, string url, string analyticsTag) {
			this.name = Translation.Format("common.tryourothergame", name);
			this.url  = url;
			this.analyticsTag = analyticsTag;
		}
	}

	/// <summary>
	/// Shows the best distance only if a best existed before this run. If the stored maximum now
	/// beats that starting best, it awards 20 present coins once. For example, a best of 800 at the
	/// start and a new maximum of 950 give the bonus. On a first-ever run the starting best is 0,
	/// so the label is hidden and no bonus is given.
	/// </summary>
	private void CalculateBestScore() {
		bestDistanceReward.SetActive(false);
		if(GameManager.instance.bestDistanceAtStart > 0) {
			bestDistanceLabel.text = Translation.Format("gameoverscreen.best", GameData.GetTravelledDistanceMax().ToString("F0"));
			if(GameData.GetTravelledDistanceMax() > GameManager.instance.bestDistanceAtStart && bestDistanceAwarded == false) {
				bestDistanceReward.SetActive(!bestDistanceAwarded);
				GameData.AddPresentCoins(COINS_FOR_REVIVE);
				// Stops the bonus and the analytics event from repeating if this runs again on the
				// same screen.
				bestDistanceAwarded = true;
				Analytics.NewBest(GameData.GetTravelledDistanceMax());
			}
		}
		else
			bestDistanceLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Navigation is relinked at least once a second, because RefreshButtonsForNavigation resets
	/// this timer to 1.
	/// </summary>
	void Update() {
		timeTillNavigationRefresh -= Time.deltaTime;
		if(timeTillNavigationRefresh < 0)
			RefreshButtonsForNavigation();

		// The Back button goes home (not a quick restart) only when no popup dialog is open.
		if(PopupDialog.anInstanceIsActive == false && Gamepad.GetButtonDown(Gamepad.Button.BACK))
			Restart(false);
	}

	void OnDisable() {
		// Turns the animator back on, since onFadeInOver switches it off, so the next enable can
		// play the fade-in.
		fadeInAnimator.enabled = true;

		StoreManager.TransactionUpdateEvent -= OnTransactionUpdate;

		CoinBlinger.onFinishedBling 			-= EvaluatePrizeBanner;
		MissionsSystem.onMissionCompleteNotification -= MissionCompleted;
		MissionsSystem.onRankUpNotification          -= OnRankUp;
		BrakesMissions.onAddMissionCoins 			 -= MissionCoinsAwarded;

		AllPacksScreen.handleOpenPack -= GoToPack;
	}

	private void OnDestroy() {
		// SignedInEvent is subscribed in SetupMain only once per object, so it is removed at
		// destroy rather than at disable.
		GameCenter_GPGSManager.SignedInEvent -= OnUserSignedIn;
	}

	private void RefreshButtonsForNavigation() {
		Gamepad.LinkButtonsHorizontally(topRowOfButtons);
		Gamepad.LinkButtonsHorizontally(bottomRowOfButtons);

		banners.RefreshControllerNavigation(topRowOfButtons, bottomRowOfButtons);

		timeTillNavigationRefresh = 1f;
	}

	/// <summary>
	/// Runs when a coin bling finishes and on repeat visits to Main. It does nothing while the
	/// prize banner is missing or inactive. If the player is eligible, the banner flashes.
	/// Otherwise it shows coins left to 200, so a total of 170 shows 30.
	/// </summary>
	void EvaluatePrizeBanner() {
		if(prizeBanner == null || prizeBanner.active == false)
			return;

		if(prizeBanner.eligible) {
			prizeBanner.Flash();
			prizeBanner.SetVisibleState(true);
		}
		else {
			prizeBanner.SetFillState(null, Translation.Format("gameoverscreen.tillnextprize", 200 - GameData.GetTotalCoinCount()));
		}

		CommonScreen.instance.UpdateCoinDisplay();
	}

	/// <summary>
	/// Option 0 is the okay button. It opens the promo link, and analytics records whether it was
	/// chosen.
	/// </summary>
	void CheckOutOtherGame(GameOverScreen.GamePromoData data) {
		dynamicDialog.Show(
			"Promotion",
			data.name,
			(result) => {
				Analytics.GameOverBanner(data.analyticsTag, result == 0);

				if(result == 0)
					Application.OpenURL(data.url);
			},
			Translation.Get("popup.okay"),
			Translation.Get("common.buyoutads.cancel")
		);
	}

	/// <summary>
	/// Sets the static fields the start screen reads to open a pack, then goes home.
	/// </summary>
	private void GoToPack(string packID) {
		StartScreen.showThisPackOnOpen = packID;
		StartScreen.bShowPackOnOpen = true;

		Restart(false);
	}

	/// <summary>
	/// Relies on shareMenuPopup, which is assigned in EvaluateShareMenu. The game stays muted until
	/// the UI's close callback unmutes it.
	/// </summary>
	void ViewReplayKitRecording() {
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		GameManager.MuteGame();
		ReplayManager.ShowUI(shareMenuPopup.transform as RectTransform, GameManager.UnmuteGame);
	}

	private void RaceLastGhost() {
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		if(wasRecordingReplay || wasWatchingReplay) {
			// NOTE: This initiates the process for playing back the "current" replay.
			// We have to set ChallengeThisReplayNext instead of ViewThisReplayNext since this
			// code can run *after* we record a new replay (where ViewThisReplayNext would have
			// been too late).
			BrakesReplayManager.ChallengeThisReplayNext(BrakesReplayManager.currentReplay);
		}
		else if(wasChallengingReplay) {
			// Races whichever of the run and the ghost went further. A run of 1200 against a ghost
			// of 900 races the run's own replay.
			BrakesReplay lastReplay = BrakesReplayManager.currentReplay.distance > BrakesReplayManager.ghostReplay.distance
										? BrakesReplayManager.currentReplay
										: BrakesReplayManager.ghostReplay;
			BrakesReplayManager.ChallengeThisReplayNext(lastReplay);
		}
		Restart(true);
	}

	/// <summary>
	/// Restarts the run or goes home. Interaction is switched off first so that no second tap can
	/// arrive during the transition.
	/// </summary>
	private void Restart(bool quickRestart) {
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);

		EnableInteraction(false);

		// Revives and queued replays or challenges bypass the vehicle-trial checks and restart
		// directly.
		bool bReplayOrChallenge = GameManager.reviving ||
		                          BrakesReplayManager.bReplayNext ||
		                          BrakesReplayManager.bChallengeNext;

		if(!bReplayOrChallenge) {
			// A finished trial goes to vehicle selection. An available trial with an offer set up
			// goes to the trial screen, which needs quickRestart set before the switch.
			if(GameData.IsTrialComplete()) {
				GameManager.instance.LoadVehicleSelectionScene(true);
				return;
			}
			if(GameData.IsTrialAvailable() && VehicleTrialScreen.SetupTrialOffer()) {
				StartScreen.quickRestart = quickRestart;
				HUDManager.instance.GoToScreen(HUDManager.Screen.VehicleTrial);
				return;
			}
		}

		StartScreen.quickRestart = quickRestart;

		GameManager.instance.Restart(false, true);
	}

	private void ViewReplay() {
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		// Just to be safe.
		BrakesReplayManager.NotifyOnGameEnd();
		BrakesReplayManager.ViewThisReplayNext(BrakesReplayManager.currentReplay);
		Restart(true);
	}

	/// <summary>
	/// The reviving flag must be set before Restart, so that Restart skips the trial branch.
	/// GameData.Revive gets travelled plus thrown distance, for example 600 + 40 = 640.
	/// </summary>
	void Revive() {
		GameManager.reviving = true;
		GameData.Revive(travelledDistanceLastRound + thrownDistanceLastRound);

		forceReviveOffer = false;
		timesSinceLastRevive = 0;

		// Disable recording if it's currently going, since the player
		// has died.
		BrakesReplayManager.NotifyOnGameEnd();
		BrakesReplayManager.DisableRecordingNextRun();
		// Just to be safe, ask the ReplayManager to stop recording.
		ReplayManager.StopRecording();
		Restart(true);

		// Set after Restart. SetupMain reads it to hide the share-replay option for revived runs.
		BrakesReplayManager.instance.revived = true;
	}

	/// <summary>
	/// Ends the fade-in. The animator is stopped and the buttons become usable.
	/// </summary>
	void onFadeInOver() {
		fadeInAnimator.enabled = false;
		EnableInteraction(true);
	}

	/// <summary>
	/// Reports the score at most once per screen, in thousandths as a long, so 523.4 becomes
	/// 523400. It then swaps the leaderboard and sign-in images to match.
	/// </summary>
	private void OnUserSignedIn(bool signedIn) {
		if(signedIn == true && scoreReported == false) {
			Leaderboards.ReportScore(LEADERBOARD_ID, (long)(GameData.travelledDistance * 1000), true, null);
			scoreReported = true;
		}
		gpgLeaderboardImage.SetActive(signedIn);
		gpgSignInImage.SetActive(!signedIn);
	}

	/// <summary>
	/// Each enable enters here. The state field makes finished steps skip on later passes.
	/// </summary>
	private IEnumerator UpdateState() {
		distanceLabel.text = GameData.travelledDistance.ToString("F0");
		bestDistanceLabel.text = Translation.Format("gameoverscreen.best", GameData.GetTravelledDistanceMax().ToString("F0"));

		if(state == State.None) {
			wasRecordingReplay = BrakesReplayManager.RecordingReplay();
			wasWatchingReplay = BrakesReplayManager.PlayingReplay();

			// A watched replay skips the end-of-game notice. Every other run sends it before the
			// challenge flag is read.
			if(!wasWatchingReplay)
				BrakesReplayManager.NotifyOnGameEnd();
			wasChallengingReplay = BrakesReplayManager.ChallengingReplay();

			state = State.Revive;
		}

		if(state == State.Revive) {
			// With an ad queued, the ad is shown and the step moves on without waiting for it.
			if(reviveAdQueued) {
				ShowReviveAd();
			}
			else {
				if(ShouldOfferRevive()) {
					ShowRevivePopup();
					// Holds until the revive dialog closes, whether by an answer or by its
					// countdown.
					while(reviveDialog.active)
						yield return null;
				}
				// A revive has already restarted the run, so this pass stops. It resets to None
				// for the next game over.
				if(GameManager.reviving) {
					state = State.None;
					yield break;
				}
			}
			timesSinceLastRevive++;
			state = State.Missions;
		}

		// The distances are read after the revive step, so a revive changes what is recorded here.
		totalDistanceLastRound = GameData.GetTravelledDistanceTotal();
		travelledDistanceLastRound = GameData.travelledDistance;
		thrownDistanceLastRound = GameData.thrownDistance;

		if(wasWatchingReplay) {
			// For a watched replay the displayed distance is at least the replay's recorded
			// distance.
			travelledDistanceLastRound = Mathf.Max(travelledDistanceLastRound, BrakesReplayManager.currentReplay.distance);
			distanceLabel.text = travelledDistanceLastRound.ToString("F0");
		}

		// Ghost vehicles do not apply or save session stats, but the stats are reset below in
		// every case.
		if(!GameManager.instance.playerVehicle.bGhost) {
			Analytics.CoinsCollectedInRun(GameData.coinsCollected);

			GameData.ApplySessionStats();
			GameData.ApplyAchievements();
			GameData.Save(false);
		}

		GameData.ResetSessionStats();

		// A watched replay enters Main directly the first time through. Other runs, and later times
		// through, wait for mission and rank-up popups first.
		state = !wasWatchingReplay || hasBeenEnabled ? State.Missions : State.Main;
		if(state == State.Missions) {
			if(MissionsSystem.Allowed()) {
				MissionsSystem.DoPendingMissionCompletes();
				MissionsSystem.DoPendingRankUps();
				// Mission and rank-up events arrive through MissionCompleted and OnRankUp. The
				// loop waits until the queue is empty and the dialog is closed.
				while(missionUpdateQueue.Count > 0 || missionSystemDialog.active)
					yield return null;
			}
			state = State.Main;
		}

		if(state == State.Main) {
			SetupMain();
		}
	}

	/// <summary>
	/// Collects every blocking condition with |=, and any single one blocks the offer. Without
	/// forceReviveOffer, the run must reach 500 and either beat 75% of the best or exceed 2000.
	/// With a best of 1000, a run of 800 qualifies (over 750), a run of 600 does not, and a run of
	/// 2100 qualifies whatever the best.
	/// </summary>
	private bool ShouldOfferRevive() {
		bool negativeCondition = false;

		// Don't do it if it's disabled
		negativeCondition |= !CloudSettings.GetBoolean("revives", false);

		negativeCondition |= hasBeenEnabled;

		// Don't do it if it's too expensive
		negativeCondition |= GameData.GetTotalCoinCount() < COINS_FOR_REVIVE;

		// Don't do it if they've already got revive offered
		negativeCondition |= reviveAdQueued;

		// Don't do it if they're running on a ghost
		negativeCondition |= wasChallengingReplay || wasWatchingReplay;

		if(!forceReviveOffer) {
			negativeCondition |= GameData.GetTravelledDistanceTotal() < float.Epsilon;

			negativeCondition |= GameData.travelledDistance < 500f;

			negativeCondition |= !(GameData.travelledDistance > GameData.GetTravelledDistanceMax() * 0.75f || GameData.travelledDistance > 2000f);
		}

		negativeCondition |= timesSinceLastRevive == 0;

		return !negativeCondition;
	}

	private void ShowRevivePopup() {
		// Button 0 is cancel and declines. Any other result spends 20 coins and revives.
		reviveDialog.Show(
			Translation.Get("gameoverscreen.revive"),
			Translation.Format("gameoverscreen.revive.popup.coins", COINS_FOR_REVIVE),
			null,
			false,
			(result) => {
				if(result == 0) {
					Analytics.RevivePopup(false);
					timesSinceLastRevive = 0;
				}
				else  {
					GameData.SpendCoinsOnRevive(COINS_FOR_REVIVE);
					Revive();
				}
			},
			REVIVE_TIMEOUT,
			Translation.Get("popup.cancel"),
			Translation.Get("popup.sure")
		);
	}

	/// <summary>
	/// The full setup runs only on the first pass to Main. Later passes just refresh the prize
	/// banner and restore the restart button's focus.
	/// </summary>
	private void SetupMain() {
		if(hasBeenEnabled == true) {
			EvaluatePrizeBanner();
			Gamepad.SetFirstButtonForNavigation(restartBtn);
			return;
		}

		hasBeenEnabled = true;

		forceReviveOffer = false;

		CalculateBestScore();

		// Subscribed once, thanks to the guard above. A sign-in made later still reports the score
		// through OnUserSignedIn.
		GameCenter_GPGSManager.SignedInEvent += OnUserSignedIn;

		if(GameCenter_GPGSManager.UserSignedIn) {
			Leaderboards.ReportScore(LEADERBOARD_ID, (long)(travelledDistanceLastRound * 1000), true, null);
			scoreReported = true;
		}

		gpgLeaderboardImage.SetActive(GameCenter_GPGSManager.UserSignedIn);
		gpgSignInImage.SetActive(!GameCenter_GPGSManager.UserSignedIn);

		if(wasWatchingReplay) {
			Analytics.GameReplay();
		}
		else {
			Analytics.GameOver(travelledDistanceLastRound, wasChallengingReplay);
		}

		TimeSpan till = GameData.TimeToNextPresent();
		// A zero or negative wait shows READY!. Otherwise it uses the Hours and Minutes components
		// of the TimeSpan.
		presentNextRewardText.text = till > TimeSpan.Zero ? Translation.Format("gameoverscreen.tillnextpresent", till.Hours, till.Minutes) : "READY!";

		shareMenuRoot = transform.Find("ShareMenu/Dialog/Options");

		GameObject replayKitBtnObj = shareMenuRoot.Find("ReplayKit").gameObject;
		replayKitBtnObj.SetActive(false);

		GameObject toLeaderboardsBtnObj = shareMenuRoot.Find("ToLeaderboards").gameObject;
		toLeaderboardsBtnObj.SetActive(false);

		GameObject shareReplayObj = shareMenuRoot.Find("ShareReplay").gameObject;
		// The share-replay option stays only when the cloud allows submits, the run was not a
		// watched replay and it was not revived. EvaluateShareMenu runs inside this callback, so
		// the share button's state is set only once the answer arrives.
		CloudConfig.GetReplaySubmitAvailable(
			(canSubmit) => {
				if(canSubmit && wasWatchingReplay == false && BrakesReplayManager.instance.revived == false)
					shareReplayObj.GetComponent<Button>().onClick.AddListener(ShareReplayViaLink);
				else
					shareReplayObj.SetActive(false);

				EvaluateShareMenu();
			}
		);

		SetupBanners();

		// A lost ghost challenge (the run is shorter than the ghost) asks to retry. Otherwise an
		// offer may be shown.
		if(wasChallengingReplay && BrakesReplayManager.currentReplay.distance < BrakesReplayManager.ghostReplay.distance) {
			ShowRetryGhostPopup();
		}
		else
			BrakesOffers.ShowAnOffer(popupRewardDialog, ShowFeedbackText, EnableInteraction);
	}

	/// <summary>
	/// GetComponentsInChildren without includeInactive finds only active buttons, so options turned
	/// off above drop out. With none, Share is hidden. With exactly one, Share triggers it
	/// directly. With more, the share popup opens.
	/// </summary>
	private void EvaluateShareMenu() {
		Button[] buttonsStillActive = shareMenuRoot.GetComponentsInChildren<Button>();

		if(buttonsStillActive.Length == 0)
			shareBtnObj.SetActive(false);
		else {
			shareMenuPopup = transform.Find("ShareMenu").GetComponent<PopupDialog>();
			shareFeedbackPopup = transform.Find("ShareFeedback").GetComponent<PopupDialog>();

			shareFeedbackText = shareFeedbackPopup.GetComponentInChildren<Text>(true);

			shareBtnObj.GetComponent<Button>().onClick.AddListener(() => {
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
				if(buttonsStillActive.Length == 1)
					buttonsStillActive[0].onClick.Invoke();
				else
					shareMenuPopup.Show();
			});
			shareBtnObj.SetActive(true);
		}
	}

	/// <summary>
	/// Each AddBanner takes an id, a click action and a predicate. The predicate decides whether
	/// the banner is eligible and may also fill its text. FillComplete then reports every banner id
	/// it displays.
	/// </summary>
	private void SetupBanners() {
		banners.Awake();

		earnCoinsBanner = banners.AddBanner(
			BannerSystem.BannerType.Earn,
			"EarnCoins",
			() => {
				EnableInteraction(false);
				GameManager.MuteGame();
				AdMediation.ShowRewardedVideo(OnCoinAdResult, OnAdClosed, "DefaultRewardedVideo", "Credits", COINS_FOR_REVIVE);
				Analytics.GameOverBanner("CoinReward", true);
			},
			(banner) => {
				// The banner is hidden during watched replays. Otherwise it shows the mediation
				// reward amount, falling back to 20, and only when that amount is positive.
				if(wasWatchingReplay)
					return false;

				if(AdMediation.IsRewardedVideoAvailable()) {
					int adReward = AdMediation.GetRewardAmount("DefaultRewardedVideo", COINS_FOR_REVIVE);
					if(adReward > 0) {
						banner.root.Find("OnAppear/Coin/Text").GetComponent<Text>().text = adReward.ToString();

						return true;
					}
				}

				return false;
			}
		);

		prizeBanner = banners.AddBanner(
			BannerSystem.BannerType.Spend,
			"PrizeBanner",
			() => {
				HUDManager.instance.GoToScreen(HUDManager.Screen.Prize);
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
				Analytics.GameOverBanner("PrizeClaim", true);
			},
			(banner) => {
				int total = GameData.GetTotalCoinCount();
				// Below 200 coins, the banner shows only above 160, with the remaining count, so
				// 175 shows 25 and 150 hides it. At 200 or more it shows only if a prize car or
				// costume is still eligible.
				if(total < 200) {
					if(total > 160) {
						banner.SetFillState(null, Translation.Format("gameoverscreen.tillnextprize", 200 - total));
						return true;
					}
				}
				else {
					bool eligible = GameData.GetEligiblePrizeCars().Length > 0 || GameData.GetEligiblePrizeCostumes().Length > 0;

					if(eligible)
						banner.SetFillState(Translation.Get("gameoverscreen.winaprize"));

					return eligible;
				}

				return false;
			}
		);

		removeAdsbanner = banners.AddBanner(
			  BannerSystem.BannerType.Spend,
			  "RemoveAds",
			  () => {
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
				StartTransaction("rider.removeads");
			},
			(banner) => {
				return !GameData.HasInAppPurchasedAnything();
			}
		);

		// Added only when the promo data is loaded and available. The button's sprite is replaced
		// with the promo's own image.
		if(XPromo.instance.loaded && XPromo.instance.available) {
			XPromo xp = XPromo.instance;
			GamePromoData data = new GamePromoData(xp.game, xp.url, xp.analyticsTag);

			var banner = banners.AddBanner(
				  BannerSystem.BannerType.Promo,
				  "xPromo",
				  () => {
					CheckOutOtherGame(data);
				},
				(promoBanner) => {
					promoBanner.SetFillState(Translation.Format("gameoverscreen.get", xp.game));
					return true;
				}
			);

			banner.root.transform.Find("OnAppear/Button").GetComponent<Image>().sprite = xp.xPromoSprite;
		}

		banners.AddBanner(
			  BannerSystem.BannerType.Promo,
			  "RaceGhost",
			  () => {
				Analytics.GameOverBanner("GhostBanner", true);
				RaceLastGhost();
			},
			(banner) => {
				return allowReplaysAndChallenges;
			}
		);

		banners.AddBanner(
			  BannerSystem.BannerType.Promo,
			  "WatchReplay",
			  () => {
				Analytics.GameOverBanner("ReplayBanner", true);
				ViewReplay();
			},
			(banner) => {
				return allowReplaysAndChallenges;
			}
		);

		banners.AddBanner(
			  BannerSystem.BannerType.Promo,
			  "MissionsBanner",
			  () => {
				Analytics.GameOverBanner("MissionsBanner", true);
				HUDManager.instance.GoToScreen(HUDManager.Screen.Missions);
			},
			(banner) => {
				return MissionsSystem.Allowed();
			}
		);

		mapBanner = banners.AddBanner(
			  BannerSystem.BannerType.Promo,
			  "Map",
			  () => {
				Analytics.GameOverBanner("MapBanner", true);
				viewedMap = true;
				GameManager.instance.worldMap.OpenMap();
			},
			(banner) => {
				// Shown until the map is opened from this screen, and only while total travelled
				// distance exceeds the total already applied.
				return !viewedMap && GameData.GetTravelledDistanceTotal() > GameData.GetAppliedDistanceTotal();
			}
		);

		lmgBanner = banners.AddBanner(
			BannerSystem.BannerType.Promo,
			"EarnLMG",
			() => {
				EnableInteraction(false);
				GameManager.MuteGame();
				AdMediation.ShowRewardedVideo(OnLMGAdResult, OnAdClosed, "Home_Screen", "Seconds", COINS_FOR_REVIVE);
				Analytics.GameOverBanner("Powerup_LMG", true);
			},
			(banner) => {
				// The three powerup banners share this check: they are eligible only when a
				// rewarded video is available and the Home_Screen placement reports a positive
				// reward.
				if(AdMediation.IsRewardedVideoAvailable()) {
					int adReward = AdMediation.GetRewardAmount("Home_Screen", COINS_FOR_REVIVE);
					if(adReward > 0) {
						return true;
					}
				}
				return false;
			}
		);

		missileBanner = banners.AddBanner(
			BannerSystem.BannerType.Promo,
			"EarnMissile",
			() => {
				EnableInteraction(false);
				GameManager.MuteGame();
				AdMediation.ShowRewardedVideo(OnMissileAdResult, OnAdClosed, "Home_Screen", "Seconds", COINS_FOR_REVIVE);
				Analytics.GameOverBanner("Powerup_Missile", true);
			},
			(banner) => {
				if(AdMediation.IsRewardedVideoAvailable()) {
					int adReward = AdMediation.GetRewardAmount("Home_Screen", COINS_FOR_REVIVE);
					if(adReward > 0) {
						return true;
					}
				}
				return false;
			}
		);

		shieldBanner = banners.AddBanner(
			  BannerSystem.BannerType.Promo,
			  "EarnShield",
			  () => {
				EnableInteraction(false);
				GameManager.MuteGame();
				AdMediation.ShowRewardedVideo(OnShieldAdResult, OnAdClosed, "Home_Screen", "Seconds", COINS_FOR_REVIVE);
				Analytics.GameOverBanner("Powerup_Shield", true);
			},
			(banner) => {
				if(AdMediation.IsRewardedVideoAvailable()) {
					int adReward = AdMediation.GetRewardAmount("Home_Screen", COINS_FOR_REVIVE);
					if(adReward > 0) {
						return true;
					}
				}
				return false;
			}
		);

		banners.FillComplete((bannerID) => Analytics.GameOverBannerDisplayed(bannerID));
	}

	/// <summary>
	/// A positive reward gives the ability an ad-granted duration of that amount and clears the
	/// banner's text. A zero reward hides the banner.
	/// </summary>
	private void OnPowerupAdResult(Vehicle.Ability ability, int rewardAmount, BannerSystem.Banner banner) {
		EnableInteraction(true);
		if(rewardAmount > 0) {
			GameManager.DelayInterstitialAd();

			GameManager.instance.playerVehicle.abilityManager.SetAdDuration(ability, rewardAmount);

			banner.SetFillState(null, string.Empty);
		} else {
			banner.SetActive(false);
		}
	}

	private void OnShieldAdResult(string rewardName, int rewardAmount) {
		OnPowerupAdResult(Vehicle.Ability.Shield, rewardAmount, shieldBanner);
	}

	private void OnMissileAdResult(string rewardName, int rewardAmount) {
		OnPowerupAdResult(Vehicle.Ability.Missiles, rewardAmount, missileBanner);
	}

	private void OnLMGAdResult(string rewardName, int rewardAmount) {
		OnPowerupAdResult(Vehicle.Ability.LMG, rewardAmount, lmgBanner);
	}

	private void OnRankUp(MissionsSystem.CompletionStubContainer stub) {
		PushMissionUpdate(new MissionSystemUpdateStub(stub, false));
	}

	private void MissionCompleted(MissionsSystem.CompletionStubContainer stub) {
		PushMissionUpdate(new MissionSystemUpdateStub(stub, true));
	}

	/// <summary>
	/// Shows the update at once if the dialog is free. Otherwise it waits on the stack for
	/// ProcessMissionResult.
	/// </summary>
	private void PushMissionUpdate(MissionSystemUpdateStub update) {
		if(missionSystemDialog.active == false)
			ShowMissionSystemUpdate(update);
		else
			missionUpdateQueue.Push(update);
	}

	/// <summary>
	/// The bling spawns at the origin. When it finishes, EvaluatePrizeBanner runs through the
	/// subscription made in OnEnable.
	/// </summary>
	void MissionCoinsAwarded(int quantity) {
		CoinBlinger.instance.SpawnBling(Vector2.zero, quantity);
	}

	private void ShowMissionSystemUpdate(MissionSystemUpdateStub update) {
		// Literal English strings are used as the lookup keys for the header.
		string header = Translation.Get(update.isMission ? "Mission Complete!" : "Rank Up!");
		Action<int> onResult = (result) => ProcessMissionResult(update);
		missionSystemDialog.Show(header, update.description, update.icon, update.isMission, onResult, Translation.Get("popup.okay"));
	}

	/// <summary>
	/// Grants the reward when the dialog closes. The next queued popup opens a frame later, so the
	/// closing dialog is inactive before it is reused.
	/// </summary>
	private void ProcessMissionResult(MissionSystemUpdateStub stub) {
		stub.onReward();
		if(missionUpdateQueue.Count > 0)
			StartCoroutine(QueueNextMissionPopup());
	}

	private IEnumerator QueueNextMissionPopup() {
		yield return null;
		ShowMissionSystemUpdate(missionUpdateQueue.Pop());
	}

	/// <summary>
	/// isTransacting lets the product callback ignore results once the transaction has ended.
	/// timeout is cleared when the product arrives, and TimeOut fails the purchase if it is still
	/// set.
	/// </summary>
	private bool isTransacting = false;
	private bool timeout = false;
	private void StartTransaction(string product) {
		isTransacting = true;
		EnableInteraction(false);
		StartCoroutine(TimeOut(removeAdsbanner));
		removeAdsbanner.SetFillState(null, Translation.Get("splash.loading"));

		StoreManager.GetStoreProducts(
			new string[1] { product },
			(products) => {
				//If this activity has been invalidated, abort.
				if(this == null || isTransacting == false)
					return;

				// If the product is missing, nothing happens here. After 10 seconds TimeOut marks
				// the banner failed and restores interaction.
				if(products.ContainsKey(product)) {
					timeout = false;

					dynamicDialog.Show(
						null,
						Translation.Get("common.buyoutads.offer"),
						(result) => {
							Analytics.GameOverBanner("BuyOutAds", result == 0);

							// Result 0 is the price button and requests payment.
							// OnTransactionUpdate then reports progress and ends the transaction.
							if(result == 0)
								StoreManager.RequestProductPayment(product);
							else {
								removeAdsbanner.SetVisibleState(true);

								isTransacting = false;
								EnableInteraction(true);
							}
						},
						products[product].price, Translation.Get("common.buyoutads.cancel")
					);
				}
			}
		);
	}

	private IEnumerator TimeOut(BannerSystem.Banner transactingBanner) {
		timeout = true;

		// Real-time wait, so it still expires when the game's time scale is paused.
		yield return new WaitForSecondsRealtime(REVIVE_TIMEOUT);

		if(timeout) {
			isTransacting = false;

			transactingBanner.SetFillState(null, Translation.Get("iap.transactionfailed"));
			EnableInteraction(true);
		}
	}

	private void OnTransactionUpdate(string productIdentifier, StoreManager.SKPaymentTransactionState state) {
		// Banner updates and the end of the transaction apply only to remove-ads, and only while
		// the banners are active. Any state other than Purchasing ends the transaction. The thanks
		// dialog shows on purchase either way.
		if(productIdentifier == "rider.removeads") {
			if(banners.gameObject.activeSelf && removeAdsbanner != null) {
				switch(state) {
				case StoreManager.SKPaymentTransactionState.Purchasing:
					removeAdsbanner.SetFillState(Translation.Get("iap.purchasing"));
					break;
				case StoreManager.SKPaymentTransactionState.Deferred:
					removeAdsbanner.SetFillState(Translation.Get("iap.transactiondeferred"));
					break;
				case StoreManager.SKPaymentTransactionState.Purchased:
					removeAdsbanner.SetFillState(Translation.Get("iap.purchasesuccessful"));
					break;
				case StoreManager.SKPaymentTransactionState.Failed:
					removeAdsbanner.SetFillState(Translation.Get("iap.transactionfailed"));
					break;
				case StoreManager.SKPaymentTransactionState.Canceled:
					removeAdsbanner.SetFillState(Translation.Get("iap.transactionfailed"));
					break;
				}

				if(state != StoreManager.SKPaymentTransactionState.Purchasing) {
					isTransacting = false;
					EnableInteraction(true);
				}
			}

			if(state == StoreManager.SKPaymentTransactionState.Purchased)
				ShowThanksForRemovingAds();
		}
		// Every product gets status text. Purchasing stays on screen, and the other states dismiss
		// after 2 seconds.
		switch(state) {
		case StoreManager.SKPaymentTransactionState.Purchasing:
			ShowFeedbackText(Translation.Get("iap.purchasing"), false);
			break;
		case StoreManager.SKPaymentTransactionState.Deferred:
			ShowFeedbackText(Translation.Get("iap.transactiondeferred"));
			break;
		case StoreManager.SKPaymentTransactionState.Purchased:
			ShowFeedbackText(Translation.Get("iap.purchasesuccessful"));
			break;
		case StoreManager.SKPaymentTransactionState.Failed:
			ShowFeedbackText(Translation.Get("iap.transactionfailed"));
			break;
		case StoreManager.SKPaymentTransactionState.Canceled:
			ShowFeedbackText(Translation.Get("iap.transactionfailed"));
			break;
		}
	}

	private void ShowFeedbackText(string msg, bool autoDismiss = true) {
		ToggleTransactionStatusText(true);
		transactionStatusText.text = msg;
		if(autoDismiss) {
			StartCoroutine(TimedStatusDismiss());
		}
	}

	private IEnumerator TimedStatusDismiss() {
		// Hides the status after 2 seconds of real time, whichever message is showing at that
		// moment.
		yield return new WaitForSecondsRealtime(2);

		transactionStatusObj.SetActive(false);
	}

	private void ToggleTransactionStatusText(bool active) {
		transactionStatusObj.SetActive(active);
	}

	/// <summary>
	/// If no video is available, the queued flag stays set and the method returns false.
	/// </summary>
	private bool ShowReviveAd() {
		if(AdMediation.IsRewardedVideoAvailable()) {
			EnableInteraction(false);
			GameManager.MuteGame();
			AdMediation.ShowRewardedVideo(OnReviveAdShowResult, OnAdClosed, "ReviveAd", "ReviveAd", 1);
			Analytics.RevivePopup(true);
			reviveAdQueued = false;
			return true;
		}

		return false;
	}

	private void OnCoinAdResult(string rewardName, int rewardAmount) {
		if(rewardName == "Credits" && rewardAmount > 0) {
			// Coins are capped at 200 per ad, so 50 adds 50 and 500 adds 200. A failed or
			// non-credit result flashes the banner if it is still eligible, or hides it.
			GameData.AddCoinsByAd(Mathf.Min(200, rewardAmount));
			GameData.Save();
			GameManager.DelayInterstitialAd();
			earnCoinsBanner.SetFillState(null, Translation.Format("gameoverscreen.adreward", rewardAmount));
			CoinBlinger.instance.SpawnBling(CoinBlinger.instance.canvasRect.transform.InverseTransformPoint(earnCoinsBanner.root.position), rewardAmount);
		}
		else if(earnCoinsBanner.eligible) {
			earnCoinsBanner.Flash();
		}
		else {
			earnCoinsBanner.SetActive(false);
		}

		EnableInteraction(true);
	}

	private void OnReviveAdShowResult(string rewardName, int rewardAmount) {
		EnableInteraction(true);
		if(rewardAmount > 0) {
			GameManager.DelayInterstitialAd();
		}
	}

	private void OnAdClosed() {
		GameManager.UnmuteGame();
	}

	void ShowThanksForRemovingAds () {
		dynamicDialog.Show(
			Translation.Get("common.buyoutads.thanks.title"),
			Translation.Get("common.buyoutads.thanks.desc"),
			(result) => { },
			"Ok"
		);
	}

	private PopupDialog shareFeedbackPopup;
	private Text shareFeedbackText;
	private void ShowSharingFeedback(string msg) {
		shareFeedbackText.text = msg;
		shareFeedbackPopup.Show();
	}
	private void HideSharingFeedback() {
		shareFeedbackPopup.Dismiss();
	}

	private void ShowSharingErrorMsg(string message, Action<int> result, params string[] options) {
		dynamicDialog.Show("Error", message, result, options);
	}

	/// <summary>
	/// Shares the stored link with the server's subject and body. The default body carries a {0}
	/// placeholder.
	/// </summary>
	private void ShareStoredLink() {
		ChallengeScreen.GenerateAndShareLink(replayShareURL, replayShareSubject, replayShareBody, shareBtnObj.transform, string.Empty);
	}

	private void ShareReplayViaLink() {
		// Downloaded replays are not uploaded again. The banners are just shown again.
		if(BrakesReplayManager.currentReplay.WasDownloaded) {
			banners.SetActive(true);
			return;
		}
		dynamicDialog.Show(null, Translation.Get("gameoverscreen.challengeyourfriends"),
			(result) => {
				if(result == 0) {
					// Result 0 is yes. A link from an earlier confirmed upload is reused, with
					// analytics flagging the reuse.
					if(alreadyHasShareURL) {
						Analytics.SharedReplay(true);
						ShareStoredLink();
						banners.SetActive(true);
					} else {
						StartCoroutine(ShareReplay());
					}
				}
			}, Translation.Get("startscreen.xPromotion.yes"), Translation.Get("startscreen.xPromotion.no"));
	}

	/// <summary>
	/// Waits for the whole upload chain to finish, whether it succeeds or fails, then clears the
	/// feedback and restores interaction and the banners.
	/// </summary>
	private IEnumerator ShareReplay() {
		yield return StartCoroutine(ShareReplayCo());
		HideSharingFeedback();
		EnableInteraction(true);
		banners.SetActive(true);
	}

	/// <summary>
	/// Each step sets done on entry and clears it after starting the next request. The loop at the
	/// end therefore waits while a request is pending and stops at the first failure or after
	/// confirmation.
	/// </summary>
	private IEnumerator ShareReplayCo() {
		// In case the game is still playing?
		BrakesReplayManager.NotifyOnGameEnd();

		bool done = true;
		Dictionary<string, object> process = null;
		Action<string> onSubmitUriReady = null;
		Action<DraranorHttp> onInit = null;
		Action<DraranorHttp> onUploaded = null;
		Action<DraranorHttp> onConfirmed = null;

		// The submit-URI request sends the replay's byte length and its MD5 hash.
		byte[] replay = BrakesReplayManager.currentReplay.SaveDataToMemory();
		byte[] replay_md5;
		using(MD5 md5 = MD5.Create()) {
			replay_md5 = md5.ComputeHash(replay);
		}

		onSubmitUriReady = (shareUrl) => {
			done = true;
			if(string.IsNullOrEmpty(shareUrl)) {
				ShowSharingErrorMsg("No Server Found", null, Translation.Get("popup.okay"));
				return;
			}

			DraranorHttp http2 = DraranorHttp.Request("GET", shareUrl);
			http2.onResponse = onInit;
			done = false;
		};

		// Network failures map to fixed messages. An upgrade value other than false blocks the
		// share, and a string value is used as the message key. An error key refuses the upload.
		// The upload key must hold the upload target.
		onInit = (http) => {
			done = true;
			if(http.errorMessage != null || string.IsNullOrEmpty(http.text)) {
				switch(http.webException) {
				case WebExceptionStatus.NameResolutionFailure:
					ShowSharingErrorMsg("Could not resolve server address", null, Translation.Get("popup.okay"));
					break;
				case WebExceptionStatus.ConnectFailure:
					ShowSharingErrorMsg("Connection failure", null, Translation.Get("popup.okay"));
					break;
				case WebExceptionStatus.RequestCanceled:
					ShowSharingErrorMsg("Connection timed out", null, Translation.Get("popup.okay"));
					break;
				default:
					ShowSharingErrorMsg("Can't connect to server.", null, Translation.Get("popup.okay"));
					break;
				}
				return;
			}

			process = Json.Deserialize(http.text) as Dictionary<string, object>;

			object upgrade = null;
			if(process != null && process.TryGetValue("upgrade", out upgrade)) {
				if(!(upgrade is bool) || ((bool)upgrade) == true) {
					string msg = upgrade is string ? Translation.Str((string)upgrade) : "You need to be on the latest version to use this feature";
					ShowSharingErrorMsg(
						msg,
						(result) => {
							if(result == 0)
								Global.GoToStore();
						},
						Translation.Get("onlinereplays.update")
					);
					return;
				}
			}

			object error = null;
			if(process != null && process.TryGetValue("error", out error)) {
				string msg = error is string ? Translation.Str((string)error) : "Server refused upload.";
				ShowSharingErrorMsg(msg, null, Translation.Get("popup.okay"));
				return;
			}

			object uploadUrl = null;
			if(process == null || !process.TryGetValue("upload", out uploadUrl)) {
				ShowSharingErrorMsg("Bad init response.", null, Translation.Get("popup.okay"));
				return;
			}

			DraranorHttp http2 = DraranorHttp.Request(uploadUrl, replay, "application/binary");
			http2.onResponse = onUploaded;
			ShowSharingFeedback(Translation.Get("onlinereplays.uploadingreplay"));
			done = false;
		};

		// If the upload fails and the init response gave an onError target, the error text is
		// posted there as plain text, with no response handler. Otherwise the upload response body
		// is forwarded to onUploaded with its content type.
		onUploaded = (http) => {
			done = true;
			if(http.errorMessage != null) {
				object errorUrl = null;
				if(process.TryGetValue("onError", out errorUrl)) {
					DraranorHttp.Request(errorUrl, Encoding.UTF8.GetBytes(http.errorMessage), "text/plain");
				}
				ShowSharingErrorMsg("Error - upload failed", null, Translation.Get("popup.okay"));
				return;
			}

			object confirmUrl = null;
			if(!process.TryGetValue("onUploaded", out confirmUrl)) {
				ShowSharingErrorMsg("Error", null, Translation.Get("popup.okay"));
				return;
			}

			// A text response is re-encoded as UTF-8. Otherwise the raw bytes are sent.
			byte[] data = http.text != null ? Encoding.UTF8.GetBytes(http.text) : http.bytes;
			DraranorHttp http2 = DraranorHttp.Request(confirmUrl, data, http.response.ContentType);
			http2.onResponse = onConfirmed;
			ShowSharingFeedback(Translation.Get("onlinereplays.verifying"));
			done = false;
		};

		// The confirmation must carry a url. Optional subject and body values override the
		// defaults, and a non-string value becomes null.
		onConfirmed = (http) => {
			done = true;
			if(http.errorMessage != null || string.IsNullOrEmpty(http.text)) {
				ShowSharingErrorMsg("Error", null, Translation.Get("popup.okay"));
				return;
			}

			Dictionary<string, object> result = Json.Deserialize(http.text) as Dictionary<string, object>;
			object error = null;
			if(result != null && result.TryGetValue("error", out error)) {
				string msg = error is string ? Translation.Str((string)error) : "Error validating upload.";
				ShowSharingErrorMsg(msg, null, Translation.Get("popup.okay"));
				return;
			}

			object url = null;
			if(result == null || !result.TryGetValue("url", out url)) {
				ShowSharingErrorMsg("Error - Bad confirm response.", null, Translation.Get("popup.okay"));
				return;
			}

			replayShareURL = url as string;

			replayShareSubject = "Faily Brakes";
			replayShareBody = "Check out my score in Faily Brakes! {0}";

			object subject = null;
			if(result.TryGetValue("subject", out subject))
				replayShareSubject = subject as string;
			if(result.TryGetValue("body", out subject))
				replayShareBody = subject as string;

			Analytics.SharedReplay(false);

			ShareStoredLink();
		};

		// Cleared before the call, so if the callback fires synchronously, the done it sets is not
		// overwritten and the loop can end.
		done = false;
		ShowSharingFeedback(Translation.Get("onlinereplays.contactingserver"));
		CloudConfig.GetReplaySubmitUri(replay.Length, replay_md5, onSubmitUriReady);
		while(done == false)
			yield return null;
	}

	/// <summary>
	/// Banners are hidden while the popup is open. Result 1 races the ghost again, and any other
	/// result restores the banners.
	/// </summary>
	private void ShowRetryGhostPopup() {
		banners.SetActive(false);
		retryGhostDialog.Show((result) => {
			if(result == 1) {
				RaceLastGhost();
			}
			else {
				banners.SetActive(true);
			}
		});
	}

	/// <summary>
	/// Fetched lazily on first use. Enabling interaction also relinks gamepad navigation.
	/// </summary>
	private CanvasGroup cg;
	private void EnableInteraction(bool enable) {
		if(cg == null)
			cg = GetComponent<CanvasGroup>();

		cg.interactable = enable;

		if(enable)
			RefreshButtonsForNavigation();
	}
}
