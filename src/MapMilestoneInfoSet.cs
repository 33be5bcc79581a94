using System;
using UnityEngine;

/// <summary>Resources/MapMilestoneInfoSet.json, sorted by distance.</summary>
public class MapMilestoneInfoSet : ScriptableObject {

	public MapMilestone[] data;

	static MapMilestoneInfoSet loaded;

	public static MapMilestoneInfoSet instance { get { return loaded ? loaded : (loaded = Resources.Load<MapMilestoneInfoSet>("MapMilestoneInfoSet")); } }

	/// <summary>Milestones in [fromDist, toDist).</summary>
	public MapMilestone[] GetMilestonesInRange(float fromDist, float toDist) {
		return Array.FindAll(data, m => m.unlockDistance >= fromDist && m.unlockDistance < toDist);
	}

	/// <summary>The first milestone beyond distance, or null.</summary>
	public MapMilestone GetNextMilestone(float distance) { return Array.Find(data, m => m.unlockDistance > distance); }
}
