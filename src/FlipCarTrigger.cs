using System.Collections;
using UnityEngine;

public class FlipCarTrigger : MonoBehaviour {

	public static bool dampCamHeight;
	public static bool dampCamRotation;

	private int vehicleLayer;

	/// <summary>
	/// Shared by all triggers so only one flip can run at a time.
	/// </summary>
	public static bool inRoll = false;

	public Vector3 torqueDirection;     // The direction the car will spin
	public float deactivateDistance;    // How far the car may move from the trigger before the torque stops

	public bool adjustForceByEntryAngle = true;

	public bool dampenCameraHeight;    // Use for really high jumps to keep the height dampening from stopping the spin early
	public bool dampenCameraRotation;  // Use for high launches with no looking back jumps so the camera doesn't freak

	Transform xForm;

	private void Awake() {
		vehicleLayer = LayerMask.NameToLayer("Vehicle");
		xForm = transform;	// Cache this
	}

	void OnEnable() {
		// Static flags would otherwise stay set across restarts if a roll was interrupted.
		GameManager.onGameStarted += new System.Action(Reset);
	}

	void OnDisable() {
		GameManager.onGameStarted -= new System.Action(Reset);
	}

	void OnTriggerEnter(Collider col) {
		// Early out if we aren't trying to flip the player
		if (col.gameObject.layer != vehicleLayer || inRoll) return;
		
		var carVehicle = col.transform.root.GetComponent<Vehicle>();

		// Makes ghosts not flip
		if (carVehicle != null && carVehicle.bGhost) return; 

		CollisionManager.flipping = true;

		// Torque is applied to the rigidbody found on the collider or its parents, not the
		// collider itself.
		Rigidbody carRB = col.GetComponentInParent<Rigidbody>();  // I'm not sure why, but using col itself instead (when what we wanted was a rigidbody) was randomly shutting off the flip trigger. It was weird

		var appliedForce = adjustForceByEntryAngle ? AdjustForceByEntryAngles(carRB) : torqueDirection;
		appliedForce.Scale(carRB.GetComponentInParent<Vehicle>().flipTorquesPerAxis);

		StartCoroutine(ApplyTorque(carRB, appliedForce));
	}

	Vector3 AdjustForceByEntryAngles(Rigidbody carRB) {
		// Each torque axis is compared using the car's and trigger's axes with that same component
		// zeroed, projecting both onto the plane of that axis.
		Vector3[] vectors = { carRB.transform.forward, carRB.transform.forward, carRB.transform.up };
		Vector3[] otherVectors = { xForm.forward, xForm.forward, xForm.up };

		Vector3 newForce = torqueDirection;

		for (int i = 0; i < 3; i++) {
			if (torqueDirection[i] == 0) {
				continue;
			}

			Vector3 a = vectors[i];
			Vector3 b = otherVectors[i];
			
			a[i] = b[i] = 0;

			// The angle is turned into a fraction of a full turn and signed by the cross product,
			// so a 90 degree offset adds 0.25 to that axis.
			float angle = (Vector3.Angle(a, b) / 360) * Mathf.Sign(Vector3.Cross(a, b)[i]);
            newForce[i] += angle;
		}

		return newForce;
	}
	
	IEnumerator ApplyTorque(Rigidbody carRB, Vector3 force) {
		inRoll = true;

		if (dampenCameraHeight) {
			dampCamHeight = true;
		}

		if (dampenCameraRotation) {
			dampCamRotation = true;
		}

		InputManager.instance.inFlip = true;

		Transform carXForm = carRB.transform;
		var thisVehicle = carRB.GetComponentInParent<Vehicle>();

		// Torque keeps applying each physics step until the car crashes or leaves the radius;
		// camera damping flags stay set until Reset.
		while (!thisVehicle.crashed && Vector3.Distance(transform.position, carXForm.position) < deactivateDistance) {
			// force is in local space (naturally), so we have to use AddRelativeTorque to get the right directions
			carRB.AddRelativeTorque(force, ForceMode.Force);
			yield return new WaitForFixedUpdate();
		}

		// As soon as we hit the cutoff distance or crash, end the roll
		inRoll = false;

		CollisionManager.flipping = false;
		InputManager.instance.inFlip = false;
	}

	void Reset() {
		inRoll = false;
		dampCamHeight = false;
		dampCamRotation = false;
	}
}
