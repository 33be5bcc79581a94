using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Controls the pack contents and purchasing.
/// </summary>
public class PackScreen : MonoBehaviour
{
	#region Classes

	/// <summary>
	/// Contains all the information for each pack's content item.
	/// </summary>
	public class PackItem
	{
		public Type type;
		public string ID;
		public string label;
		public string specialAbility;
		public int itemIndex;
		public int bonusCoins;
		/// <summary>
		/// Stays -1 until the store returns a price, in micros (millionths of the currency unit).
		/// UpdateState treats any value of zero or below as price unknown and then shows no
		/// savings.
		/// </summary>
		public long price = -1;
		public Sprite itemImage;
		/// <summary>
		/// Set only for Vehicle, Costume and Pack. For any other type the constructor returns
		/// early, and reading unlocked will then throw.
		/// </summary>
		Func<bool> IsUnlocked;
		/// <summary>
		/// Gets a value indicating whether this instance's item is unlocked.
		/// </summary>
		/// <value><c>true</c> if unlocked; otherwise, <c>false</c>.</value>
		public bool unlocked { get { return IsUnlocked (); } }
		/// <summary>
		/// The order must match the id arrays in CreatePackContentList, which casts an array index
		/// to this type, and the icon order in PackScreenItem.itemTypes.
		/// </summary>
		public enum Type { Vehicle, Costume, Pack, Invalid }
		/// <summary>
		/// Initializes a new instance of the <see cref="PackScreen+PackItem"/> class.
		/// </summary>
		/// <param name="type">The type of item. Can either be a character, vehicle, or pack.</param>
		/// <param name="ID">The string ID of the item. It is the same as the one in the IAP.</param>
		public PackItem (PackItem.Type type, string ID)
		{
			this.type = type;
			this.ID = ID;
			switch (type) {
			case PackItem.Type.Vehicle:
				VehicleInfo vi = VehicleInfoSet.instance.GetData (ID);
				itemIndex = vi.index;
				label = vi.label;
				specialAbility = vi.specialAbility.ToString ();
				bonusCoins = vi.bonusCoins;
				itemImage = ItemPreviewSystem.instance.CreateItemSprite (ItemPreviewSystem.ItemType.Vehicle, itemIndex);
				IsUnlocked = () => { return GameData.GetVehicleAvailable (itemIndex); };
				break;
			case PackItem.Type.Costume:
				CostumeItemInfo ci = CostumeInfoSet.instance.GetCostume (ID);
				itemIndex = ci.index;
				label = ci.label;
				specialAbility = ci.specialAbility.ToString ();
				bonusCoins = ci.bonusCoins;
				// A costume with driver 0 is previewed as ItemType 0; every other driver is
				// previewed as ItemType 1.
				ItemPreviewSystem.ItemType previewType = (ItemPreviewSystem.ItemType)(ci.driver == 0 ? 0 : 1);
				itemImage = ItemPreviewSystem.instance.CreateItemSprite (previewType, itemIndex);
				IsUnlocked = () => { return GameData.GetCostumeAvailable (itemIndex); };
				break;
			case PackItem.Type.Pack:
				PurchasePacks.Pack pack = PurchasePacks.GetPackFromPackProductID (ID);
				label = pack.title;
				// A pack listed inside a pack always counts as locked, so the outer pack can never
				// show as already owned.
				IsUnlocked = () => { return false; };
				break;
			default:
				return;
			}
		}
	}

	#endregion

	/// <summary>
	/// The screen that brings the user to this one.
	/// </summary>
	AllPacksScreen allPacksScreen;
	/// <summary>
	/// The tab that contains all the pack's content.
	/// </summary>
	List<PackScreenItem> packContentTabs;
	/// <summary>
	/// The back button.
	/// </summary>
	Button backBtn;
	/// <summary>
	/// The buy button.
	/// </summary>
	Button buyBtn;
	/// <summary>
	/// The label for the pack.
	/// </summary>
	Text packName, priceText, savingsText;
	/// <summary>
	/// The items view.
	/// </summary>
	ScrollRect itemsView;
	/// <summary>
	/// The pack scroll rect's grid.
	/// </summary>
	GridLayoutGroup packGrid;
	/// <summary>
	/// Whether or not this screen has already been set up.
	/// </summary>
	bool setup = false;
	/// <summary>
	/// The pack currently being looked at.
	/// </summary>
	PurchasePacks.Pack currentPack;
	/// <summary>
	/// The UI object that has eveything that shows when a transaction is occuring.
	/// </summary>
	GameObject transactionStatus;
	/// <summary>
	/// The text for transaction status.
	/// </summary>
	Text transactionStatusText;
	/// <summary>
	/// <c>true</c> if there's a transaction going on; otherwise, false.
	/// </summary>
	bool isTransacting = false;

	/// <summary>
	/// The pack content list.
	/// </summary>
	PackItem[] packContents;
	/// <summary>
	/// The size of the grid cell.
	/// </summary>
	Vector2 cellSize;

    //Sprites

    Image bg;
    Image scrollViewBG;
    Image stubBorder;
    Image stubBG;
    public static int lastTheme = -1;
    public static int packSkin = -1;
	/// <summary>
	/// The last aspect ratio checked. This is used to detected changes in the device's orientation.
	/// </summary>
	private float lastAspect;

	/// <summary>
	/// The <see cref="CanvasGroup"/> of this screen.
	/// </summary>
	CanvasGroup cg;

	/// <summary>
	/// The current pack price.
	/// </summary>
	long packPrice = -1;

	void Awake ()
	{
		// Setup is guarded by the setup flag, so SkinPack may also call it before Awake without
		// adding the listeners twice.
		Setup ();
	}

	void Setup ()
	{
		if (setup)
			return;
		backBtn = transform.Find ("Back").GetComponent<Button> ();
		backBtn.onClick.AddListener (CloseScreen);

		buyBtn = transform.Find ("Buy").GetComponent<Button> ();
		buyBtn.onClick.AddListener (OnBuy);
		priceText = buyBtn.transform.Find ("BG/Text").GetComponent<Text> ();

		savingsText = transform.Find ("Savings").GetComponent<Text> ();
		packName = transform.Find ("Header/Text").GetComponent<Text> ();

		itemsView = GetComponentInChildren<ScrollRect> ();
		packGrid = itemsView.content.GetComponent<GridLayoutGroup> ();

		Transform transactionInfo = transform.Find ("TransactionStatus");
		transactionStatus = transactionInfo.gameObject;
		transactionStatusText = transactionInfo.GetChild (0).GetComponent<Text> ();
		transactionStatus.SetActive (false);

		// The search includes inactive objects, because the all-packs screen is usually hidden
		// while this screen is open.
		allPacksScreen = transform.parent.GetComponentInChildren<AllPacksScreen> (true);

        //Sprites
        bg = transform.Find ("BG").GetComponent<Image>();
        scrollViewBG = transform.Find("Scrollview/BG/Image").GetComponent<Image>();
        stubBG = transform.Find("Scrollview/Viewport/Content/Stub/BG").GetComponent<Image>();
        stubBorder = transform.Find("Scrollview/Viewport/Content/Stub/ItemBG").GetComponent<Image>();

		setup = true;
	}

	void OnEnable ()
	{
		StoreManager.TransactionUpdateEvent += OnTransactionUpdate;
		Gamepad.SetFirstButtonForNavigation (backBtn);

		// Resets scroll on every open. RefreshContentView later sets the vertical position to 1 in
		// portrait.
		itemsView.horizontalNormalizedPosition = itemsView.verticalNormalizedPosition = 0;
		// Forced because lastAspect may still hold the ratio from the previous visit, which would
		// skip rebuilding the grid and navigation.
		UpdateContentOrientation (true);
		isTransacting = false;
	}

	/// <summary>
	/// Updates the grids to match the current orientation.
	/// </summary>
	/// <param name="force">If set to <c>true</c> then it will force updating when the current orientation is the same as the last.</param>
	void UpdateContentOrientation (bool force = false)
	{
		// Integer division: 1920/1080 gives 1 and 1080/1920 gives 0, so the check only notices a
		// change across the square boundary.
		int newAspect = UnityEngine.Screen.width / UnityEngine.Screen.height;
		if (newAspect == lastAspect && !force)
			return;

		if (Screen.width > Screen.height) {
			packGrid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
			itemsView.horizontal = true;
			itemsView.vertical = false;
			StartCoroutine (RefreshContentView (true));
		} else {
			packGrid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
			itemsView.horizontal = false;
			itemsView.vertical = true;
			StartCoroutine (RefreshContentView (false));
		}

		lastAspect = newAspect;
	}

	IEnumerator RefreshContentView (bool isLandscape)
	{
		// Waits one frame so the viewport rect reflects the new constraint and orientation before
		// cells are sized from it.
		yield return null;
		itemsView.content.anchoredPosition = Vector2.zero;
		if (isLandscape) {
			// Cells fill the viewport height minus 16. For example, a 400-high viewport gives
			// 384-high cells, with the prefab width kept.
			packGrid.cellSize = new Vector2 (cellSize.x, itemsView.viewport.rect.height - 16);
			itemsView.horizontalNormalizedPosition = 0;
		} else {
			packGrid.cellSize = new Vector2 (itemsView.viewport.rect.width - 16, cellSize.y);
			itemsView.verticalNormalizedPosition = 1;
		}

		// Builds the order back, each visible tab, buy. Tabs beyond packContents are inactive and
		// left out.
		List<Button> buttons = new List<Button> (packContentTabs.Count + 2);
		buttons.Add (backBtn);
		for (int i = 0; i < Mathf.Min (packContentTabs.Count, packContents.Length); i++) {
			buttons.Add (packContentTabs [i].button);
		}
		buttons.Add (buyBtn);

		Navigation[] navigations = new Navigation[buttons.Count];
		for (int i = 0; i < buttons.Count; i++) {
			navigations [i] = buttons [i].navigation;
			navigations [i].mode = Navigation.Mode.Explicit;
		}
		for (int i = 0; i < buttons.Count - 1; i++) {
			if (isLandscape) {
				// Landscape: back goes down to the first tab, tabs chain left and right, each tab
				// goes down to buy and up to back, and buy goes up to the first tab.
				if (i < buttons.Count - 2) {
					if (i == 0) {
						navigations [0].selectOnDown = buttons [1];
						navigations [1].selectOnUp = buttons [0];
					} else {
						navigations [i].selectOnRight = buttons [i + 1];
						navigations [i + 1].selectOnLeft = buttons [i];
						navigations [i].selectOnDown = buttons [buttons.Count - 1];
						navigations [i + 1].selectOnUp = buttons [0];
					}
				} else {
					navigations [i].selectOnDown = buttons [buttons.Count - 1];
					// With no tabs, buttons[1] is buy itself, so buy's up target becomes buy.
					navigations [i + 1].selectOnUp = buttons [1];
				}
			} else {
				navigations [i].selectOnDown = buttons [i + 1];
				navigations [i + 1].selectOnUp = buttons [i];
			}
		}
		for (int i = 0; i < buttons.Count; i++) {
			buttons [i].navigation = navigations [i];
		}
	}

	void OnDisable ()
	{
		if (buyBtn)
			buyBtn.gameObject.SetActive (false);
		if (savingsText)
			savingsText.text = string.Empty;
		// Back to unknown, so a reopened screen hides buy and savings until the new prices arrive.
		packPrice = -1;
		StoreManager.TransactionUpdateEvent -= OnTransactionUpdate;
		isTransacting = false;
		// Clearing lastTheme means a later CloseScreen returns to the world map only if it was set
		// again before this opening.
		lastTheme = -1;
	}

	void Update ()
	{
		UpdateContentOrientation (false);
		// Back is ignored during a purchase so the screen cannot close in the middle of a
		// transaction.
		if (!isTransacting && Gamepad.GetButtonDown (Gamepad.Button.BACK)) {
			CloseScreen ();
		}
	}

	void FixedUpdate ()
	{
		if (Gamepad.UsingGamepad ()) {
			// Throws if nothing is selected while a gamepad is in use.
			PackScreenItem currentItem = Gamepad.GetCurrentlySelected ().GetComponent<PackScreenItem> ();
			if (null != currentItem) {
				if (Screen.width > Screen.height) {
					float scrollSpeed = Time.fixedDeltaTime * 2000;
					float edgeThreshold = 0.45f;
					// When the selected tab is within 45% of the left edge, the view eases 75% of
					// the way toward a shift of scrollSpeed pixels. At 0.02 s per tick that is 40
					// pixels.
					if (currentItem.transform.position.x < Screen.width * edgeThreshold && itemsView.horizontalNormalizedPosition > 0) {
						float contentPosition = itemsView.horizontalNormalizedPosition * itemsView.content.rect.width - scrollSpeed;
						itemsView.horizontalNormalizedPosition = Mathf.Lerp (itemsView.horizontalNormalizedPosition, contentPosition / itemsView.content.rect.width, 0.75f);
					} else if (currentItem.transform.position.x > Screen.width * (1 - edgeThreshold) && itemsView.horizontalNormalizedPosition < 1) {
						float contentPosition = itemsView.horizontalNormalizedPosition * itemsView.content.rect.width + scrollSpeed;
						itemsView.horizontalNormalizedPosition = Mathf.Lerp (itemsView.horizontalNormalizedPosition, contentPosition / itemsView.content.rect.width, 0.75f);
					}
				} else {
					// Portrait uses half the landscape scroll speed.
					float scrollSpeed = Time.fixedDeltaTime * 1000;
					float edgeThreshold = 0.45f;
					if (currentItem.transform.position.y < Screen.height * edgeThreshold && itemsView.verticalNormalizedPosition > 0) {
						float contentPosition = itemsView.verticalNormalizedPosition * itemsView.content.rect.height - scrollSpeed;
						itemsView.verticalNormalizedPosition = Mathf.Lerp (itemsView.verticalNormalizedPosition, contentPosition / itemsView.content.rect.height, 0.75f);
					} else if (currentItem.transform.position.y > Screen.height * (1 - edgeThreshold) && itemsView.verticalNormalizedPosition < 1) {
						float contentPosition = itemsView.verticalNormalizedPosition * itemsView.content.rect.height + scrollSpeed;
						itemsView.verticalNormalizedPosition = Mathf.Lerp (itemsView.verticalNormalizedPosition, contentPosition / itemsView.content.rect.height, 0.75f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows the specified pack.
	/// </summary>
	/// <param name="pack">Pack.</param>
	public void Show (PurchasePacks.Pack pack)
	{
		currentPack = pack;
		if (null == packContentTabs)
			CreatePackContentTabs (allPacksScreen.largestPack);
		packContents = CreatePackContentList (currentPack.productIDs);
		for (int i = 0; i < packContentTabs.Count; i++) {
			packContentTabs [i].gameObject.SetActive (i < packContents.Length);
			if (!packContentTabs [i].gameObject.activeSelf)
				continue;
			packContentTabs [i].Show (packContents [i], GetPackContentItemClickHandler (packContents [i]));
		}
		for (int i = 0; i < packContentTabs.Count; i++) {
			// Uses > and not >=, so this pass disables nothing the first loop left on.
			if (i > currentPack.productIDs.Length)
				packContentTabs [i].gameObject.SetActive (false);
		}
		itemsView.horizontalNormalizedPosition = itemsView.verticalNormalizedPosition = 0;
		UpdateContentOrientation ();
		// The pack's own product comes first, followed by each item's product, so one store query
		// prices everything.
		List<string> productIDs = new List<string> (packContents.Length + 1);
		productIDs.Add (pack.productID);
		productIDs.AddRange (Array.ConvertAll (packContents, p => p.ID));
		StoreManager.GetStoreProducts (productIDs.ToArray (), (products) => {
			// The screen may have been destroyed before the products arrived
			if (this == null) return;
			for (int i = 0; i < packContents.Length; i++) {
				string ID = packContents [i].ID;
				if (products.ContainsKey (ID)) {
					packContents [i].price = products [ID].priceAmountMicros;
				}
			}
			if (products.ContainsKey (pack.productID)) {
				packPrice = products [pack.productID].priceAmountMicros;
				buyBtn.GetComponentInChildren<Text>(true).text = products[pack.productID].price;
			}
			UpdateState ();
		});
		// Runs at once with whatever prices are known, then again when the store callback arrives.
		UpdateState ();
	}

	/// <summary>
	/// Creates the pack content tabs.
	/// </summary>
	/// <param name="maxItems">The number of tabs needed.</param>
	void CreatePackContentTabs (int maxItems)
	{
		// Create pack items
		PackScreenItem item = GetComponentInChildren<PackScreenItem> (true);
		// The prefab size is kept as the base cell size. RefreshContentView replaces only one
		// axis.
		cellSize = item.GetComponent<RectTransform> ().sizeDelta;
		packContentTabs = new List<PackScreenItem> () { item };
		RectTransform firstRow = item.transform as RectTransform;
		for (int i = 1; i < maxItems; i++) {
			GameObject tabInstance = Instantiate (item.gameObject);
			packContentTabs.Add (tabInstance.GetComponent<PackScreenItem> ());
			RectTransform instanceTransform = tabInstance.transform as RectTransform;
			instanceTransform.SetParent (firstRow.parent, false);
			instanceTransform.anchoredPosition = firstRow.anchoredPosition;
			instanceTransform.SetAsLastSibling ();
		}
	}

	/// <summary>
	/// Creates the pack content list from IDs.
	/// </summary>
	/// <returns>The pack content list, with <see cref="PackItem"/> containing all the necessary data.</returns>
	/// <param name="IDs">IDs.</param>
	public PackItem[] CreatePackContentList (string[] IDs)
	{
		List<string> IDList = new List<string> (IDs);
		List<PackItem> output = new List<PackItem> ();
		// Row order is Vehicle, Costume, Pack, matching PackItem.Type, because the row index is
		// cast to that type.
		string[][] itemList = new string[][] {
			Array.ConvertAll (VehicleInfoSet.instance.data, info => info.id),
			Array.ConvertAll (CostumeInfoSet.instance.data, info => info.GetId ()),
			PurchasePacks.GetPackIDs ()
		};
		// The output follows catalogue order, not the order of IDs. Unknown IDs are dropped, and
		// an ID listed twice appears as many times as it was listed.
		for (int cItemType = 0; cItemType < itemList.Length; cItemType++) {
			for (int cItem = 0; cItem < itemList[cItemType].Length; cItem++) {
				for (int j = 0; j < IDList.Count; j++) {
					if (IDList [j] == itemList [cItemType] [cItem]) {
						output.Add (new PackItem ((PackItem.Type)cItemType, IDList [j]));
						IDList.RemoveAt (j);
						break;
					}
				}
			}
		}
		return output.ToArray ();
	}

	/// <summary>
	/// Gets the action to be performed when clicking a pack content item.
	/// </summary>
	/// <returns>The action.</returns>
	/// <param name="item">Item.</param>
	Action GetPackContentItemClickHandler (PackItem item)
	{
		switch (item.type) {
		case PackItem.Type.Vehicle:
			return () => {
				AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
				VehicleScreen.showThisVehicle = item.itemIndex;
				Transform vehicleScreen = transform.parent.Find ("VehicleScreen");
				if (vehicleScreen == null) return;
				// Toggling the screen off and on forces OnEnable to run again, so it picks up
				// showThisVehicle.
				if (vehicleScreen.gameObject.activeSelf) {
					vehicleScreen.gameObject.SetActive (false);
					vehicleScreen.gameObject.SetActive (true);
				} else CustomizationManager.instance.SetState (CustomizationManager.State.Vehicles);
				gameObject.SetActive (false);
			};
		case PackItem.Type.Costume:
			return () => {
				AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
				CostumeScreen.showThisCostume = item.itemIndex;
				Transform costumeScreen = transform.parent.Find ("CostumeScreen");
				if (costumeScreen == null) return;
				if (costumeScreen.gameObject.activeSelf) {
					costumeScreen.gameObject.SetActive (false);
					costumeScreen.gameObject.SetActive (true);
				} else CustomizationManager.instance.SetState (CustomizationManager.State.Costumes);
				gameObject.SetActive (false);
			};
		default:
			// Pack entries get no handler, and PackScreenItem.OnSelect ignores a null handler.
			return null;
		}
	}

	/// <summary>
	/// Closes the screen.
	/// </summary>
	void CloseScreen ()
	{
        packSkin = -1;
		AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Button_Back);
		if (lastTheme > -1) {
			WorldMap.instance.OpenMap (lastTheme);
		}
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Called when the buy button is clicked.
	/// </summary>
	void OnBuy ()
	{
		AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
		bool transactOk = StoreManager.RequestProductPayment (currentPack.productID);
		// The transaction view will only get updated if the value is true.
		if (transactOk) {
			isTransacting = true;
			// The screen stays locked until OnTransactionUpdate reports a final state for this
			// pack.
			EnableInteraction (false);
		}
	}

	/// <summary>
	/// Updates the screen's state, activating/deactivating/editing objects as necessary.
	/// </summary>
	public void UpdateState ()
	{
		EnableInteraction (!isTransacting);
		transactionStatus.SetActive (false);

		bool anyItemLocked = false;
		float totalCost = 0;
		// When some price is missing, savings are hidden.
		bool anyPriceMissing = packPrice <= 0;
		for (int i = 0; i < packContents.Length; i++) {
			// Any item still locked means the pack is not fully owned.
			anyItemLocked |= !packContents [i].unlocked;
			anyPriceMissing |= packContents[i].price <= 0;
			totalCost += packContents [i].price;
		}

		if (!anyPriceMissing)
		{
			// Savings percentage. Items costing 10 and 5 with a pack price of 12 give
			// (15-12)/15*100 = 20.
			savingsText.text = Translation.Format ("pack.savings", Convert.ToInt16 ((totalCost - packPrice) / totalCost * 100));
		} else
		{
			savingsText.text = string.Empty;
		}

		transactionStatusText.text = !anyItemLocked ? Translation.Get ("pack.alreadyowned") : string.Empty;
		ToggleTransactionStatusText (!anyItemLocked);
		if (anyItemLocked && StoreManager.IsTransactionDeferred (currentPack.productID)) {
			transactionStatusText.text = Translation.Get ("iap.transactiondeferred");
			ToggleTransactionStatusText (true);
			buyBtn.gameObject.SetActive (false);
		}

        // The int overload has an empty body, so this call has no effect.
        if (packSkin > -1) {
            SkinPack(packSkin);
        }
	}

    public void SkinPack(Sprite sprite)
    {
        if (!setup)
        {
            Setup();
        }
        bg.sprite = sprite;
        scrollViewBG.sprite = sprite;
    }

    public void SkinPack(int themeSkin)
    {}

	#region event handlers

	/// <summary>
	/// Called when transacting.
	/// </summary>
	/// <param name="state">State of the transaction.</param>
	void OnTransactionUpdate (string productIdentifier, StoreManager.SKPaymentTransactionState state)
	{
		// Purchase events for other products are ignored.
		if (productIdentifier != currentPack.productID) {
			return;
		}
		switch (state) {
		case StoreManager.SKPaymentTransactionState.Purchasing:
			ToggleTransactionStatusText (true);
			transactionStatusText.text = Translation.Get ("iap.purchasing");
			break;
		default:
			isTransacting = false;
			// UpdateState runs first to restore buttons and texts, then the status line for the
			// final state overwrites them.
			UpdateState ();
			if (state == StoreManager.SKPaymentTransactionState.Deferred) {
				transactionStatusText.text = Translation.Get ("iap.transactiondeferred");
				break;
			} else if (state == StoreManager.SKPaymentTransactionState.Purchased) {
				ToggleTransactionStatusText (true);
				transactionStatusText.text = Translation.Get ("iap.purchasesuccessful");
				UpdateParentScene();
				break;
			} else if (state == StoreManager.SKPaymentTransactionState.Failed) {
				ToggleTransactionStatusText (true);
				transactionStatusText.text = Translation.Get ("iap.transactionfailed");
				break;
			}
			else if(state == StoreManager.SKPaymentTransactionState.Canceled)
			{
				ToggleTransactionStatusText(true);
				transactionStatusText.text = Translation.Get ("iap.transactionfailed");
				break;
			}
			break;
		}
	}

	#endregion

	#region helper functions

	void EnableInteraction (bool interactable)
	{
		if (cg == null)
			cg = GetComponent<CanvasGroup> ();
		cg.interactable = interactable;
	}

	void ToggleTransactionStatusText (bool active)
	{
		// Buy and savings appear only once the pack's price has loaded.
		var priced = packPrice >= 0;
		buyBtn.gameObject.SetActive (!active && priced);
		savingsText.gameObject.SetActive (!active && priced); // savings should only change after transaction is done and prices have updated
		transactionStatus.SetActive (active);
	}

	void UpdateParentScene ()
	{
		Transform vehicleScreen = transform.parent.Find ("VehicleScreen");
		if (vehicleScreen) {
			if (vehicleScreen.gameObject.activeSelf) {
				vehicleScreen.GetComponent <VehicleScreen> ().RefreshData ();
			}
		}
		Transform costumeScreen = transform.parent.Find ("CostumeScreen");
		if (costumeScreen) {
			if (costumeScreen.gameObject.activeSelf) {
				costumeScreen.GetComponent <CostumeScreen> ().RefreshData ();
			}
		}
		Transform commonScreen = transform.parent.Find ("CommonScreen");
		if (commonScreen) {
			if (commonScreen.gameObject.activeSelf) {
				commonScreen.GetComponent <CommonScreen> ().UpdateCoinDisplay ();
			}
		}
	}

	#endregion
}
