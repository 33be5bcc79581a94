using System;
using UnityEngine;

/// <summary>
/// Run camera: chases the vehicle's camera target, or sits in the cockpit.
/// </summary>
public class CameraManager : MonoBehaviour {
	public static CameraManager instance;

	[NonSerialized] public Vehicle myVehicle;
	[NonSerialized] public Transform target;
	[NonSerialized] public Transform cockpitPosition;

	public Vector3 chaseOffset = new Vector3(0f, 3f, -7f);
	public float followSpeed = 5f;

	bool cockpit;
	float yaw;

	void Awake() {
		instance = this;
		cockpit = PlayerPrefs.GetInt("CockpitView", 0) == 1;
	}

	void OnDestroy() {
		if (instance == this)
			instance = null;
	}

	/// <summary>Switches chase/cockpit view; true when the new view is cockpit.</summary>
	public bool ToggleView() {
		cockpit = !cockpit;
		PlayerPrefs.SetInt("CockpitView", cockpit ? 1 : 0);
		return cockpit;
	}

	void LateUpdate() {
		if (target == null)
			return;
		if (cockpit && cockpitPosition != null) {
			transform.position = cockpitPosition.position;
			transform.rotation = cockpitPosition.rotation;
			return;
		}
		// A flip may ask to hold the camera's heading or height while the car spins.
		if (!FlipCarTrigger.dampCamRotation)
			yaw = target.eulerAngles.y;
		Vector3 want = target.position + Quaternion.Euler(0f, yaw, 0f) * chaseOffset;
		if (FlipCarTrigger.dampCamHeight)
			want.y = transform.position.y;
		transform.position = Vector3.Lerp(transform.position, want, followSpeed * Time.deltaTime);
		transform.rotation = Quaternion.LookRotation(target.position - transform.position);
	}
}
