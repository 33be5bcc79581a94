/*
 * Grants timed abilities for a run. Seconds collected in the static pending table, and items in
 * the static items set, become active timers in SetupAbilities, which raises onPickupStatusChanged
 * for each one. Update counts the timers down in scaled time and ends all of them once the vehicle
 * has crashed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timed power-ups of a run. Durations granted between runs are static so they survive the scene reload.
/// </summary>
public class VehicleAbilityManager : MonoBehaviour {
	public const int IAP_ITEM_DURATION = 30;

	public static event Action<Vehicle.Ability, bool> onPickupStatusChanged;

	static Dictionary<Vehicle.Ability, int> pending = new Dictionary<Vehicle.Ability, int>();
	static HashSet<Vehicle.Ability> items = new HashSet<Vehicle.Ability>();
	Dictionary<Vehicle.Ability, float> active = new Dictionary<Vehicle.Ability, float>();
	Vehicle vehicle;

	void Awake() {
		vehicle = GetComponentInParent<Vehicle>();
	}

	public void SetAdDuration(Vehicle.Ability ability, int seconds) {
		int s;
		pending.TryGetValue(ability, out s);
		// Durations for the same ability add up, e.g. 20 seconds and then 30 seconds leave 50
		// pending.
		pending[ability] = s + seconds;
	}

	/// <summary>Equips a held power-up for the next run; one is used up when the run starts.</summary>
	public void SetIAPItemDuration(Vehicle.Ability ability) {
		items.Add(ability);
	}

	public void SetupAbilities() {
		foreach (Vehicle.Ability a in items)
			if (GameData.UsePowerup(a))
				SetAdDuration(a, IAP_ITEM_DURATION);
		items.Clear();
		SpecialWindow.selectedAbility = Vehicle.Ability.None;
		foreach (KeyValuePair<Vehicle.Ability, int> p in pending) {
			active[p.Key] = p.Value;
			Raise(p.Key, true);
		}
		pending.Clear();
	}

	public bool IsActive(Vehicle.Ability ability) {
		return active.ContainsKey(ability);
	}

	void Update() {
		if (active.Count == 0)
			return;
		bool stopAll = vehicle != null && vehicle.crashed;
		// The keys are copied into a list because entries are changed and removed during the loop.
		foreach (Vehicle.Ability a in new List<Vehicle.Ability>(active.Keys)) {
			float t = active[a] - Time.deltaTime;
			if (t > 0f && !stopAll) {
				active[a] = t;
			} else {
				active.Remove(a);
				Raise(a, false);
			}
		}
	}

	static void Raise(Vehicle.Ability a, bool on) {
		if (onPickupStatusChanged != null)
			onPickupStatusChanged(a, on);
	}
}
