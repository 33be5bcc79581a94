using UnityEngine;

public class BrakesGlobal : Global {
	/// <summary>
	/// Makes the persistent "Global" object once.
	/// </summary>
	public static void Create() {
		if (instance == null) {
			new GameObject("Global").AddComponent<BrakesGlobal>();
		}
	}

	protected override void Awake() {
		base.Awake();
		Seasons.Init();
		CloudSettings.Setup();
		BrakesOffers.Setup();
	}
}
