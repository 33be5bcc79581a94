using UnityEngine;

/// <summary>
/// Armor power-up effect fitted to a vehicle body; in a run it shows only while Armor is on.
/// </summary>
public class ArmorEffectsController : MonoBehaviour {
	public void SetScale(Transform body) {
		transform.parent = body;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
		if (GameManager.instance != null)
			Show(false);
	}

	void OnEnable() {
		VehicleAbilityManager.onPickupStatusChanged += OnPickup;
	}

	void OnDisable() {
		VehicleAbilityManager.onPickupStatusChanged -= OnPickup;
	}

	void OnPickup(Vehicle.Ability a, bool on) {
		if (a == Vehicle.Ability.Armor)
			Show(on);
	}

	void Show(bool on) {
		foreach (Transform t in transform)
			t.gameObject.SetActive(on);
	}
}
