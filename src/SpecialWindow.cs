/*
 * Shows one icon for the ability held in the static selectedAbility, which other code sets.
 * OnEnable and every frame in which that value differs from lastAbility rebuild the icons.
 */
using UnityEngine;

public class SpecialWindow : MonoBehaviour {
	/// <summary>
	/// Static, so the choice outlives this window being disabled or recreated.
	/// </summary>
	public static Vehicle.Ability selectedAbility = Vehicle.Ability.None;
	
	Vehicle.Ability lastAbility;
	GameObject money;
	GameObject missiles;
	GameObject shield;
	GameObject lmg;
	GameObject armor;
	
	void Awake() {
		money 	 = transform.Find("Money").gameObject;		
		missiles = transform.Find("Missiles").gameObject;
		shield   = transform.Find("Shield").gameObject;
		lmg      = transform.Find("LMG").gameObject;
		armor    = transform.Find("Armor").gameObject;
	}
		
	void OnEnable()
	{		
		Refresh();
	}
	
	/// <summary>
	/// All five icons are hidden first so at most one stays on; None leaves all of them hidden, and
	/// lastAbility records what is now shown.
	/// </summary>
	void Refresh() {
		money  	.SetActive(false);
		missiles.SetActive(false);
		shield 	.SetActive(false);
		lmg    	.SetActive(false);
		armor  	.SetActive(false);
		
		switch(selectedAbility) {
		case Vehicle.Ability.None: break;
		case Vehicle.Ability.Money:	   money	.SetActive(true); 	break;
		case Vehicle.Ability.Missiles: missiles	.SetActive(true); 	break;
		case Vehicle.Ability.Shield:   shield	.SetActive(true); 	break;
		case Vehicle.Ability.LMG:      lmg	.SetActive(true); 	    break;
		case Vehicle.Ability.Armor:    armor	.SetActive(true); 	    break;
		}
		
		lastAbility = selectedAbility;
	}
	
	void Update()
	{		
		if(selectedAbility != lastAbility) {
			Refresh();
		}
	}
	
}
