using UnityEngine;

/// <summary>
/// Rider on a vehicle (Vehicle.myDriver); the costume sits in its children.
/// </summary>
public class Driver : MonoBehaviour {
	public Transform mainBody;
	public CrashEffect.Effect crashEffect;

	void Awake() {
		if (mainBody == null)
			mainBody = transform;
	}
}
