using System;

/// <summary>A reward on the map road. value is the amount, or the item id for Costume and Vehicle.</summary>
[Serializable]
public class MapMilestone {

	/// <summary>The order of the map's marker templates.</summary>
	public enum Type { Coins, Costume, Vehicle, Armor, Shields, LMG, Rockets }

	public string value;
	public Type type;
	public float unlockDistance;

	MapMilestone() { }

	public MapMilestone(string value, Type type, float unlockDistance) {
		this.value = value;
		this.type = type;
		this.unlockDistance = unlockDistance;
	}
}
