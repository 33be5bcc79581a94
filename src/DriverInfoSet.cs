/*
 * Loads the DriverInfoSet asset from Resources on first use of instance and caches it; each
 * entry's LoadPrefab loads its prefab by Resources path.
 */
using System;
using UnityEngine;

/// <summary>Resources/DriverInfoSet.json: 0 male, 1 female.</summary>
public class DriverInfoSet : ScriptableObject {

	[Serializable]
	public class DriverInfo {
		public string prefab;

		public GameObject LoadPrefab() { return Resources.Load<GameObject>(prefab); }
	}

	public DriverInfo[] data;

	static DriverInfoSet loaded;

	public static DriverInfoSet instance { get { return loaded ? loaded : (loaded = Resources.Load<DriverInfoSet>("DriverInfoSet")); } }
}
