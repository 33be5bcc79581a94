/*
 * Exercises packs, offers, the garage, item previews and touch-driven camera and rotation
 * components in this process. Here the tests can approve payments, make rewarded video available
 * and date the season. Boot redirects standard error into a StringWriter before booting, so
 * service lines and exceptions are captured for the assertions. Do runs typed commands and returns
 * what they print. Offers come from OfferPopupController and BrakesOffers, which weigh the season,
 * mission stats, purchases and distance; tests change one of these at a time. The last test resets
 * the engine and drives hand-made objects without a boot.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Packs, offers, item previews, the garage and photo mode, driven in-process with the start's
/// typed commands (the tests set the billing, ads and the Christmas season, which a separate run can't).</summary>
[Collection("Engine")]
public class PackTests
{
	/// <summary>
	/// Replaced on every Boot, so it holds only the current test's log, which is what NoException
	/// reads.
	/// </summary>
	static StringWriter errors;

	/// <summary>A save (fresh by default) up to the menu, the service lines captured, and the Christmas
	/// season dated around today or long ago (null: as shipped).</summary>
	static void Boot(bool? christmas = false, string data = null) {
		// The redirect comes before Host.Boot so that lines logged during the boot are captured
		// too.
		Console.SetError(errors = new StringWriter());
		Host.Boot(data);
		if (christmas.HasValue) {
			// The season asset is instantiated as a copy, so the dates set here stay off the
			// loaded resource.
			BrakesSeason xmas = UnityEngine.Object.Instantiate(Resources.Load<BrakesSeason>("Seasons/Christmas"));
			// With true the season starts yesterday, so today falls inside its 30 days. With false
			// it ran from 400 to 370 days ago. Both dates use dd/MM/yyyy in the invariant culture.
			DateTime start = DateTime.Now.Date.AddDays(christmas.Value ? -1 : -400);
			xmas.startDate = start.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
			xmas.endDate = start.AddDays(30).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
			// Init takes the season list and a save callback. Update is called once so that the
			// season state reflects today before the test acts.
			SeasonsBase.Init(new SeasonsObjectBase[] { xmas }, () => GameData.Save());
			SeasonsBase.Update();
		}
	}

	/// <summary>Runs typed commands as the start does; returns what they printed.</summary>
	static string Do(params string[] commands) {
		StringWriter output = new StringWriter();
		foreach (string command in commands)
			Commands.Run(command, output);
		return output.ToString();
	}

	static void NoException() {
		Assert.DoesNotContain("[Exception]", errors.ToString());
	}

	const string Splash = "tap HUD/MainMenu/Splash/TapIcon/ControllerButton";

	[Fact]
	public void PackOpenedFromTheMenuShowsItemsAndPricesAndBuyStaysUnpaid() {
		Boot();
		Do("wait 3");
		AllPacksScreen.handleOpenPack("pack.explorer");
		string shown = Do("wait 1", "screen");
		// The explorer pack shows Vehicle 12 in the stub and its other items as clones, priced
		// $3.99 with 33% savings. The store is asked for the pack and its four items, and all five
		// are known.
		foreach (string item in new[] { "Stub/Name: Vehicle 12", "(Clone)/Name: Vehicle 19", "(Clone)/Name: Costume 18", "(Clone)/Name: Costume 28" })
			Assert.Contains(item, shown);
		Assert.Contains("HUD/PackScreen/Buy/BG/Text: $3.99", shown);
		Assert.Contains("HUD/PackScreen/Savings: Save 33%", shown);
		Assert.Contains("[StoreManager] GetStoreProducts pack.explorer,vehicle.12,vehicle.19,costume.18,costume.28: 5 known", errors.ToString());
		// Commands.Find takes the same path form as tap. The stub's render must be a
		// 128-pixel-wide texture.
		Image render = Commands.Find("HUD/PackScreen/Scrollview/Viewport/Content/Stub/ItemRender").GetComponent<Image>();
		Assert.Equal(128, render.sprite.texture.width);

		// Without an approval the payment fails: nothing is granted and the Buy button is gone
		// from the screen.
		shown = Do("tap HUD/PackScreen/Buy", "wait 1", "screen");
		Assert.Contains("HUD/PackScreen/TransactionStatus/Text: Purchase failed", shown);
		Assert.DoesNotContain("HUD/PackScreen/Buy [button]", shown);
		Assert.Contains("[StoreManager] RequestProductPayment pack.explorer: failed, unpaid", errors.ToString());
		Assert.False(GameData.GetVehicleAvailable(12) || GameData.GetCostumeAvailable(28));
		NoException();
	}

	[Fact]
	public void ATestApprovedPurchaseGrantsThePacksItemsAndSavesThem() {
		string data = StartRun.NewDataFolder();
		Boot(data: data);
		AllPacksScreen.handleOpenPack("pack.starter");
		// ApproveNextPayment lets the next payment request succeed.
		StoreManager.ApproveNextPayment();
		Assert.Contains("TransactionStatus/Text: Purchase successful", Do("wait 1", "tap HUD/PackScreen/Buy", "wait 1", "screen"));

		// Reloading from the folder shows that vehicle 5 and costumes 8 and 9 were saved, not only
		// granted in memory.
		EngineHost.SetPersistentDataPath(data);
		GameData.Load();
		Assert.True(GameData.GetVehicleAvailable(5) && GameData.GetCostumeAvailable(8) && GameData.GetCostumeAvailable(9));
		// Reopening an owned pack shows the owned message and no Buy button.
		AllPacksScreen.handleOpenPack("pack.starter");
		string shown = Do("wait 1", "screen");
		Assert.Contains("TransactionStatus/Text: You already own this pack", shown);
		Assert.DoesNotContain("HUD/PackScreen/Buy [button]", shown);
		NoException();
	}

	[Fact]
	public void AfterARunTheOfferTheRulesAllowShowsAndItsAdIsWatchedAndRecorded() {
		Boot();
		// The first run crashes, then the present and its prize are collected. After the prize's
		// Back, the game-over screen shows the Armor offer.
		string shown = Do("wait 3", Splash, "wait 2", "tap HUD/MainMenu/Landing/Play", "wait 5", "crash", "wait 8",
			"tap HUD/Present/OpenPresent", "wait 5", "tap HUD/Present/PrizeBanner/Root/Button", "wait 3", "tap HUD/Prize/Back", "wait 3", "screen");
		Assert.Contains("PopupOfferDialog/Panel/Title: Armor", shown);

		// With a rewarded video available, Button0 plays it. The offer is recorded as accepted,
		// its dialog closes and the offer_armor_free stat counts 1.
		AdMediation.SetRewardedVideoAvailable(true);
		shown = Do("tap HUD/GameOver/PopupOfferDialog/Panel/Buttons/Button0", "wait 1", "screen");
		Assert.Contains("[AdMediation] ShowRewardedVideo Home_Screen: shown, reward Seconds 20", errors.ToString());
		Assert.Contains("PopupOfferDismissed / boostwithlives.free () / accepted", errors.ToString());
		Assert.Contains("HUD/GameOver/TransactionStatus/Text: Armor ready for the next run!", shown);
		Assert.DoesNotContain("PopupOfferDialog", shown);
		Assert.Equal(1, MissionsSystem.Stats["offer_armor_free"]);
		NoException();
	}

	/// <summary>The tag of the offer the rules pick now, or null.</summary>
	static string Pick() {
		// Every call runs the rules again, and one call can change the next pick: the first call
		// returns christmaspack and the second a different offer.
		string tag = null;
		OfferPopupController.ShowAnOffer(o => tag = o.tag);
		return tag;
	}

	[Fact]
	public void OffersFollowTheSeasonStatsPowerupsDistanceAndCooldown() {
		Boot(christmas: true);
		// At 0 m in the season, the Christmas pack comes first, then the free armor twice. Once
		// its stat is set, the small armor offer follows.
		GameData.travelledDistance = 0;
		Assert.Equal("christmaspack", Pick());
		Assert.Equal("boostwithlives.free", Pick());
		Assert.Equal("boostwithlives.free", Pick());
		BrakesMissions.AddStat("offer_armor_free");
		Assert.Equal("boostwithlives.sml", Pick());
		// At 1500 m the free shield is picked. After an fb.armor.1 purchase, the large armor is
		// picked.
		GameData.travelledDistance = 1500;
		Assert.Equal("shield.free", Pick());
		BrakesOffers.RecordPurchase("fb.armor.1");
		Assert.Equal("boostwithlives.lrg", Pick());

		// The offer's Buy goes to the store: unpaid, nothing granted; a test-approved one is granted and recorded.
		DynamicDialog dialog = new DynamicDialog(HUDManager.instance.transform.Find("DynamicDialog"));
		BrakesOffers.ShowAnOffer(dialog, (text, dismiss) => { }, on => { });
		Assert.Contains("HUD/DynamicDialog/Panel/Buttons/Button1/Text: Shop", Do("screen"));
		Do("tap HUD/DynamicDialog/Panel/Buttons/Button0", "wait 1");
		Assert.Contains("[StoreManager] RequestProductPayment fb.armor.2: failed, unpaid", errors.ToString());
		Assert.Equal(0, GameData.GetTotalArmorCount());
		// With the payment approved, the armor count goes from 0 to 2 and offer_armor_large counts
		// once. The next pick is shield.free again.
		StoreManager.ApproveNextPayment();
		BrakesOffers.ShowAnOffer(dialog, (text, dismiss) => { }, on => { });
		Do("tap HUD/DynamicDialog/Panel/Buttons/Button0", "wait 1");
		Assert.Equal(2, GameData.GetTotalArmorCount());
		Assert.Equal(1, MissionsSystem.Stats["offer_armor_large"]);
		Assert.Equal("shield.free", Pick());
		NoException();
	}

	[Fact]
	public void TheOffersShopListsEveryPackAndATapOpensItFromTheMenu() {
		Boot();
		Do("wait 3", Splash, "wait 2");
		// The stat and distance are set as in the test above. The shown offer's Button1 then opens
		// the IAPShop listing every pack.
		BrakesMissions.AddStat("offer_armor_free");
		GameData.travelledDistance = 0;
		foreach (string pack in new[] { "pack.starter", "pack.explorer" }) {
			BrakesOffers.ShowAnOffer(new DynamicDialog(HUDManager.instance.transform.Find("DynamicDialog")), (text, dismiss) => { }, on => { });
			string shown = Do("tap HUD/DynamicDialog/Panel/Buttons/Button1", "wait 1", "screen");
			Assert.Contains("hud IAPShop", shown);
			foreach (string line in new[] { "pack.christmas3/Name: Christmas Pack", "pack.starter/Price: $2.99", "pack.explorer/Name: Explorer Pack", "pack.explorer/Price: $3.99" })
				Assert.Contains("HUD/IAPShop/Packs/" + line + "\n", shown);
			// Each pack is opened from the shop and Buy fails without approval. The screen taken
			// then reports hud MainMenu together with the pack screen's failed status.
			shown = Do("tap HUD/IAPShop/Packs/" + pack, "wait 1", "tap HUD/PackScreen/Buy", "wait 1", "screen", "tap HUD/PackScreen/Back");
			Assert.Contains("hud MainMenu", shown);
			Assert.Contains("HUD/PackScreen/TransactionStatus/Text: Purchase failed", shown);
			Assert.Contains("[StoreManager] RequestProductPayment " + pack + ": failed, unpaid", errors.ToString());
		}
		Assert.False(GameData.GetVehicleAvailable(5) || GameData.GetVehicleAvailable(12));
		NoException();
	}

	[Fact]
	public void PackDioramaPutsTheThemePacksVehiclesAndCostumesInItsSlots() {
		Boot();
		// Four slots are made by hand and skinned with map theme 2's pack. Slots 0 and 1 must hold
		// vehicles, and slots 2 and 3 costumes.
		PackPreviewObject display = new GameObject("PackDisplay").AddComponent<PackPreviewObject>();
		display.itemSlots = new Transform[4];
		for (int i = 0; i < 4; i++)
			(display.itemSlots[i] = new GameObject("Slot" + i).transform).SetParent(display.transform);
		display.Skin(PurchasePacks.GetPackFromPackProductID(ThemeMapDatabase.instance.content[2].themePackID));

		foreach (int slot in new[] { 0, 1 }) {
			Vehicle vehicle = display.itemSlots[slot].GetComponentInChildren<Vehicle>();
			// Preview vehicles are kinematic with their ability managers disabled, and the costume
			// previews' Pivot is off.
			Assert.True(vehicle.GetComponent<Rigidbody>().isKinematic);
			Assert.False(vehicle.GetComponentInChildren<VehicleAbilityManager>().enabled);
		}
		foreach (int slot in new[] { 2, 3 })
			Assert.False(display.itemSlots[slot].GetComponentInChildren<CostumePreviewObject>().GetComponent<Pivot>().enabled);
		NoException();
	}

	[Fact]
	public void GarageShowsTheSavedVehicleWithItsWeaponAndBackReturnsToTheMenu() {
		string data = StartRun.NewDataFolder();
		// Passing null leaves the season as shipped. The first boot saves vehicle 17 as unlocked
		// and selected, and the second reloads the folder so the garage reads that save.
		Boot(null, data);
		GameData.AddDistanceFromAds(100);
		GameData.SetVehicleUnlocked(17);
		GameData.SetVehicle(17);
		GameData.Save();
		Boot(null, data);
		string shown = Do("wait 3", Splash, "wait 2", "tap HUD/MainMenu/Main/ButtonRow/Garage/Play", "wait 3", "screen");
		Assert.Contains("scene 3", shown);
		Assert.Contains("CustomizationManager/VehicleScreen/Name: Vehicle 17", shown);
		// The vehicle's launcher is active and parented under Launcher_Ref.
		Assert.True(CarSelection.instance.launcher.activeSelf);
		Assert.Equal("Launcher_Ref", CarSelection.instance.launcher.transform.parent.name);

		// Back from the customization scene loads scene 2 on the main menu.
		shown = Do("tap CustomizationManager/Back", "wait 3", "screen");
		Assert.Contains("scene 2", shown);
		Assert.Contains("hud MainMenu", shown);
		NoException();
	}

	[Fact]
	public void TheGaragesCostumesButtonBrowsesCostumesAndTheEquippedOneRidesNext() {
		string data = StartRun.NewDataFolder();
		Boot(false, data);
		GameData.AddDistanceFromAds(100);
		GameData.Save();
		Boot(false, data);
		string shown = Do("wait 3", Splash, "wait 2", "tap HUD/MainMenu/Main/ButtonRow/Garage/Play", "wait 3", "tap CustomizationManager/Costumes", "wait 1", "screen");
		Assert.Contains("CustomizationManager/CostumeScreen/Name: Costume 0", shown);
		Assert.DoesNotContain("VehicleScreen", shown);
		const string next = "tap CustomizationManager/CostumeScreen/Next", select = "tap CustomizationManager/CostumeScreen/Select";
		// Starting on Costume 0, Next then Select prints nothing, so Costume 1 is chosen. On the
		// following costume, Select is not interactable and only prints that.
		Assert.Equal("", Do(next, select));
		Assert.Contains("no active, interactable button at CustomizationManager/CostumeScreen/Select", Do(next, select));
		Assert.Contains("VehicleScreen/Name: Vehicle 0", Do("tap CustomizationManager/Vehicles", "screen"));
		// The run after the garage has driver 1, and the player vehicle's Costume has its second
		// child active.
		Do("tap CustomizationManager/Back", "wait 3", "tap HUD/MainMenu/Main/ButtonRow/Start2/Play", "wait 3");
		Costume worn = GameManager.instance.playerVehicle.GetComponentInChildren<Costume>();
		Assert.True(GameData.GetDriver() == 1 && worn.transform.GetChild(1).gameObject.activeSelf);
		NoException();
	}

	[Fact]
	public void PhotoModeOrbitCameraTurnsZoomsAndPansWithTouches() {
		Boot();
		Assert.Contains("hud Screenshot", Do("wait 3", Splash, "wait 2", "tap HUD/MainMenu/Landing/Play", "wait 5", "tap HUD/Game/Screenshot", "wait 1", "screen"));
		// camXForm is the photo camera's transform; its parent carries the orbit.
		Transform cam = ScreenShotCameraController.camXForm;
		// One finger dragged 216 px to the right turns the parent to 36 degrees about y.
		Do("touch 500 900", "touch 716 900", "release", "wait 0.1");
		Assert.Equal(36f, cam.parent.rotation.eulerAngles.y, 2);

		// Two fingers spreading from 200 to 400 px apart zoom the view to 30 degrees. Moving both
		// by 192 px in y then tilts the camera to 3 degrees about x.
		Do("touch 400 900 600 900", "touch 300 900 700 900", "touch 300 1092 700 1092", "release", "wait 0.1");
		Assert.Equal(30f, cam.GetComponent<Camera>().fieldOfView, 2);
		Assert.Equal(3f, cam.localEulerAngles.x, 2);

		Assert.Contains("hud Game", Do("tap HUD/Screenshot/Back", "wait 1", "screen"));
		NoException();
	}

	[Fact]
	public void TwistRotateAndVerticalPivotFollowTheirGestures() {
		// The game isn't booted here, so the components below are driven only by the touches and
		// axes fed to the engine.
		EngineHost.Reset();
		TwistRotate twist = new GameObject("Twist").AddComponent<TwistRotate>();
		// Two touches lying on a vertical line give the twist a 90 degree z rotation after one
		// step.
		EngineHost.SetTouch(new Vector2(100, 300));
		EngineHost.SetSecondTouch(new Vector2(100, 100));
		EngineHost.Step();
		Assert.Equal(90f, twist.transform.localEulerAngles.z, 1);
		EngineHost.ReleaseTouch();
		EngineHost.Step();

		new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
		// The drag area is 400 by 400 at 200,200, so a touch at 900,900 falls outside it.
		RectTransform area = new GameObject("DragArea", typeof(RectTransform)).GetComponent<RectTransform>();
		area.sizeDelta = new Vector2(400, 400);
		area.position = new Vector3(200, 200, 0);
		VerticalPivot tilt = new GameObject("Tilt").AddComponent<VerticalPivot>();
		tilt.dragRect = area;
		tilt.rotationSpeed = 1;
		tilt.blockingObject = new GameObject("Popup");
		tilt.blockingObject.SetActive(false);
		// Outside the area the tilt stays at 0. Inside it, Mouse Y 5 at speed 1 for 0.2 s gives
		// 330, which is -30 degrees. While blockingObject is active, the opposite axis has no
		// effect.
		EngineHost.SetAxis("Mouse Y", 5);
		EngineHost.SetTouch(new Vector2(900, 900));
		EngineHost.Run(0.2f);
		Assert.Equal(0f, tilt.transform.localEulerAngles.x, 2);
		EngineHost.SetTouch(new Vector2(200, 200));
		EngineHost.Run(0.2f);
		Assert.Equal(330f, tilt.transform.localEulerAngles.x, 2);
		tilt.blockingObject.SetActive(true);
		EngineHost.SetAxis("Mouse Y", -5);
		EngineHost.Run(0.2f);
		Assert.Equal(330f, tilt.transform.localEulerAngles.x, 2);
		// Held on past the drag area, the drag ends and its speed eases off.
		tilt.blockingObject.SetActive(false);
		// A high lerpSpeed and a small negative axis move the tilt past 330.5 within 0.1 s. After
		// one step with the touch outside the area, the angle read must hold for the next 0.2 s.
		tilt.lerpSpeed = 60f;
		EngineHost.SetAxis("Mouse Y", -0.5f);
		EngineHost.Run(0.1f);
		EngineHost.SetTouch(new Vector2(900, 900));
		EngineHost.Step();
		float x = tilt.transform.localEulerAngles.x;
		Assert.True(x > 330.5f);
		EngineHost.Run(0.2f);
		Assert.Equal(x, tilt.transform.localEulerAngles.x, 2);
	}
}
