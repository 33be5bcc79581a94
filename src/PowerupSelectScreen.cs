using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD screen listing the power-ups the player holds: Buttons "List/Armor", "List/Shield",
/// "List/LMG", "List/Missiles" (each with a Text child for the count) and "Back".
/// </summary>
public class PowerupSelectScreen : MonoBehaviour {
	static readonly Vehicle.Ability[] abilities = { Vehicle.Ability.Armor, Vehicle.Ability.Shield, Vehicle.Ability.LMG, Vehicle.Ability.Missiles };

	/// <summary>Shows on the Start button ("Empty" with no power-up held, "Add" with some held but none equipped).</summary>
	public class ActivePowerupDisplay {
		Transform root;

		public ActivePowerupDisplay(Transform root) {
			this.root = root;
		}

		public void Refresh() {
			bool equipped = SpecialWindow.selectedAbility != Vehicle.Ability.None;
			bool held = false;
			foreach(Vehicle.Ability a in abilities)
				held |= Count(a) > 0;
			root.Find("Empty").gameObject.SetActive(!equipped && !held);
			root.Find("Add").gameObject.SetActive(!equipped && held);
		}
	}

	void Awake() {
		foreach(Vehicle.Ability a in abilities) {
			Vehicle.Ability ability = a;
			transform.Get<Button>("List/" + a).Set(() => Select(ability));
		}
		transform.Get<Button>("Back").Set(() => {
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Button_Back);
			HUDManager.instance.GoToScreen(HUDManager.Screen.MainMenu);
		});
	}

	void OnEnable() {
		Button first = null;
		foreach(Vehicle.Ability a in abilities) {
			Button b = transform.Get<Button>("List/" + a);
			int count = Count(a);
			b.gameObject.SetActive(count > 0);
			b.GetComponentInChildren<Text>(true).text = count.ToString();
			if(first == null && count > 0)
				first = b;
		}
		Gamepad.SetFirstButtonForNavigation(first ?? transform.Get<Button>("Back"));
	}

	/// <summary>Equips the power-up for the next run and goes back to the menu.</summary>
	void Select(Vehicle.Ability ability) {
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.UI_Select);
		SpecialWindow.selectedAbility = ability;
		GameManager.instance.playerVehicle.abilityManager.SetIAPItemDuration(ability);
		HUDManager.instance.GoToScreen(HUDManager.Screen.MainMenu);
	}

	static int Count(Vehicle.Ability a) {
		switch(a) {
		case Vehicle.Ability.Armor: return GameData.GetTotalArmorCount();
		case Vehicle.Ability.Shield: return GameData.GetTotalShieldCount();
		case Vehicle.Ability.LMG: return GameData.GetTotalLMGCount();
		default: return GameData.GetTotalRocketCount();
		}
	}
}
