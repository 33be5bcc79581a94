using UnityEngine;

/// <summary>
/// Checkpoint volume: records itself when the player's vehicle passes, so a revive starts there.
/// </summary>
public class RespawnPoint : MonoBehaviour {
	static Vector3 lastPosition;
	static Quaternion lastRotation = Quaternion.identity;

	public static Vector3 GetLastPosition() {
		return lastPosition;
	}

	public static Quaternion GetLastRotation() {
		return lastRotation;
	}

	/// <summary>The run's start pose becomes the respawn pose.</summary>
	public static void ResetRespawn() {
		Transform t = GameManager.instance.playerVehicle.transform;
		lastPosition = t.position;
		lastRotation = t.rotation;
	}

	void OnTriggerEnter(Collider other) {
		if (GameManager.instance == null || other.GetComponentInParent<Vehicle>() != GameManager.instance.playerVehicle)
			return;
		lastPosition = transform.position;
		lastRotation = transform.rotation;
	}
}
