/*
 * Serializable costume record; index exists only at runtime and is set by CostumeInfoSet, and both
 * getters return id.
 */
using System;

[Serializable]
public class CostumeItemInfo {

	public string id, label;
	/// <summary>0 male, 1 female.</summary>
	public int driver, bonusCoins;
	public CrashEffect.Effect specialAbility;
	public bool prize;
	[NonSerialized]
	public int index;

	public string GetId() { return id; }

	public string GetCostumeID() { return GetId(); }
}
