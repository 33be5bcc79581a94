using UnityEngine;

/// <summary>A season asset; BuildSeason fills in season.</summary>
public abstract class SeasonsObjectBase : ScriptableObject {

	public SeasonsBase.Season season;

	public abstract void BuildSeason();
}
