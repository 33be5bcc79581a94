using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Controls a pack's content item.
/// </summary>
public class PackScreenItem : MonoBehaviour
{
	/// <summary>
	/// The button that triggers this item.
	/// </summary>
	[NonSerialized]
	public Button button;
	/// <summary>
	/// The image showing the item's preview.
	/// </summary>
	Image itemImg, itemIcon;
	/// <summary>
	/// The object containing the data on bonus coins.
	/// </summary>
	GameObject bonusCoinsObj;
	/// <summary>
	/// The text containing the bonus coins count.
	/// </summary>
	Text bonusCoinsTxt;
	/// <summary>
	/// Hides the badge when the value is "0". Otherwise it shows the value with "+" in front.
	/// </summary>
	string bonusCoins {
		get { return bonusCoinsTxt.text; }
		set {
			bonusCoinsObj.SetActive (value != "0");
			if (!bonusCoinsObj.activeSelf)
				return;
			bonusCoinsTxt.text = "+" + value;
		}
	}
	/// <summary>
	/// An array of icons for each type of item.
	/// </summary>
	public Sprite[] itemTypes;
	/// <summary>
	/// An array of labels for each special ability.
	/// </summary>
	public GameObject[] specialAbilities;
	/// <summary>
	/// The object containing the special ability data.
	/// </summary>
	GameObject specialAbility;
	/// <summary>
	/// The text for item name.
	/// </summary>
	Text itemName;
	/// <summary>
	/// The action to take when this is clicked.
	/// </summary>
	Action onSelect;

    Image itemBorder;
    Image itemBG;

	void Awake ()
	{
		button = GetComponentInChildren<Button> ();
		button.onClick.AddListener (OnSelect);
		itemImg = transform.Find ("ItemRender").GetComponent<Image> ();
		itemIcon = transform.Find ("Icon").GetComponent<Image> ();
		itemName = transform.Find ("Name").GetComponent<Text> ();
		specialAbility = transform.Find ("SpecialAbility").gameObject;
		Transform specAbilities = transform.Find ("SpecialAbility/Icons");
		// The field is public, but it is rebuilt here from the Icons children, and each icon's
		// name must match a special ability name.
		specialAbilities = new GameObject[specAbilities.childCount];
		for (int i = 0; i < specialAbilities.Length; i++) {
			specialAbilities [i] = specAbilities.GetChild (i).gameObject;
		}
		bonusCoinsObj = transform.Find ("BonusCoins").gameObject;
		bonusCoinsTxt = bonusCoinsObj.GetComponentInChildren <Text> ();

        itemBG = transform.Find ("BG").GetComponent<Image>();
        itemBorder = transform.Find ("ItemBG").GetComponent<Image>();
	}

	/// <summary>
	/// Show the specified item and triggers when selected.
	/// </summary>
	/// <param name="data">The item to be shown.</param>
	/// <param name="onPress">The action to take when this is selected.</param>
	public void Show (PackScreen.PackItem data, Action onPress)
	{
		onSelect = onPress;
		itemImg.sprite = data.itemImage;
		// itemTypes is indexed by PackItem.Type, so it needs one sprite per type in enum order.
		itemIcon.sprite = itemTypes [(int)data.type];
		itemName.text = data.label;
		// Abilities are compared as enum names, and the name "None" hides the whole section.
		specialAbility.SetActive (data.specialAbility != "None");
		if (specialAbility.activeSelf) {
			foreach (GameObject abil in specialAbilities) {
				abil.SetActive (abil.name == data.specialAbility);
			}
		}
		bonusCoins = data.bonusCoins.ToString ();
	}

    public void ReskinItem(Sprite sprite)
    {
        itemBorder.sprite = sprite;
        itemBG.sprite = sprite;
    }

	/// <summary>
	/// Raises the select event.
	/// </summary>
	void OnSelect ()
	{
		if (onSelect != null)
			onSelect ();
	}
}
