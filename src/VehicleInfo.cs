/*
 * One vehicle's settings. The index field is not serialized; VehicleInfoSet sets it from the array
 * position. special is true for any ability other than None.
 */
using System;
using UnityEngine;

[Serializable]
public class VehicleInfo {

	public string id, label, prefab;
	public Vehicle.Ability specialAbility;
	public int bonusCoins, themeOverride = -1;
	public bool available_secret, prize;
	[NonSerialized]
	public int index;

	public bool special { get { return specialAbility != Vehicle.Ability.None; } }

	public GameObject LoadPrefab() { return Resources.Load<GameObject>(prefab); }
}
