/*
 * Drives the player's vehicle on each physics step. It turns by the steering input, keeps its
 * speed along the new heading and adds the distance covered to GameData. The run ends through
 * Crash on falling below cliffHeight or on hitting an object on crashLayers. It does not crash if
 * it is a ghost, is not GameManager's player vehicle, or has Shield or Armor active. Crash stops
 * the motion once, shows the crash screen, and two real-time seconds later shows the present or
 * game-over screen.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Root of a vehicle prefab: drives the player's run, crashes it and ends it.
/// </summary>
public class Vehicle : MonoBehaviour {
	public enum Ability { None, Money, Missiles, Shield, LMG, Armor }

	[Serializable]
	public class Wheel {
		public Transform wheelMeshxForm;
	}

	public static event Action onVehicleCliffed;

	public Rigidbody rBody;
	public Wheel[] wheels = new Wheel[0];
	public bool isBike;
	public Vector3 flipTorquesPerAxis = Vector3.one;
	public float turnRate = 60f;
	public float cliffHeight = -20f;
	public LayerMask crashLayers = ~0;

	[NonSerialized] public Driver myDriver;
	[NonSerialized] public VehicleInfo vehicleInfo;
	[NonSerialized] public Transform camTarget;
	[NonSerialized] public VehicleAbilityManager abilityManager;
	[NonSerialized] public bool bGhost;
	[NonSerialized] public bool crashed;

	void Awake() {
		if (rBody == null)
			rBody = GetComponentInChildren<Rigidbody>();
		abilityManager = GetComponentInChildren<VehicleAbilityManager>(true);
	}

	public void SetDriverIndex(int index) {
		// Any earlier driver is destroyed first, so only one Driver sits under the Body child.
		if (myDriver != null)
			Destroy(myDriver.gameObject);
		GameObject d = Instantiate(DriverInfoSet.instance.data[index].LoadPrefab(), transform.Find("Body"));
		myDriver = d.GetComponent<Driver>();
		int costume = GameData.GetCostume(index);
		Costume c = d.GetComponentInChildren<Costume>(true);
		if (c != null)
			c.SetCostume(costume);
		CostumeItemInfo[] costumes = CostumeInfoSet.instance.data;
		// The range check keeps a costume index such as -1 from indexing the table; in that case
		// the driver keeps its existing crashEffect.
		if (costume >= 0 && costume < costumes.Length)
			myDriver.crashEffect = costumes[costume].specialAbility;
	}

	public void GameStarted() {
		crashed = false;
		CollisionManager.flipping = false;
		// Ghost vehicles are made kinematic, so physics does not move them, and FixedUpdate and
		// collisions ignore them.
		rBody.isKinematic = bGhost;
	}

	public void MoveVehicle(Vector3 pos, Quaternion rot) {
		transform.position = pos;
		transform.rotation = rot;
	}

	bool IsPlayer() {
		return GameManager.instance != null && GameManager.instance.playerVehicle == this;
	}

	void FixedUpdate() {
		if (!GameManager.gameStarted || crashed || bGhost || !IsPlayer())
			return;
		float dt = Time.fixedDeltaTime;
		float speed = rBody.velocity.magnitude;
		// Turns by steering × turnRate × dt degrees around world up, e.g. input 1 at 60 with dt
		// 0.02 turns 1.2 degrees per step.
		transform.rotation = Quaternion.AngleAxis(InputManager.steeringInputValue * turnRate * dt, Vector3.up) * transform.rotation;
		// The velocity is pointed along the new forward at the old speed, so turning never loses
		// speed; the distance grows by speed × dt.
		rBody.velocity = transform.forward * speed;
		GameData.travelledDistance += speed * dt;

		if (transform.position.y < cliffHeight) {
			if (onVehicleCliffed != null)
				onVehicleCliffed();
			Crash("Cliff");
		}
	}

	void OnCollisionEnter(Collision col) {
		if (!GameManager.gameStarted || CollisionManager.flipping || bGhost || crashed || !IsPlayer())
			return;
		GameObject other = col.gameObject;
		// Layer mask test: the bit for the other object's layer must be set in crashLayers, e.g.
		// layer 8 needs bit 256.
		if ((crashLayers.value & (1 << other.layer)) == 0)
			return;
		// An active shield or armor smashes the obstacle instead of crashing.
		if (abilityManager != null && (abilityManager.IsActive(Ability.Shield) || abilityManager.IsActive(Ability.Armor))) {
			other.SetActive(false);
			return;
		}
		WorldSection section = other.GetComponentInParent<WorldSection>();
		// The reported cause is the name of the enclosing WorldSection when there is one,
		// otherwise the object's own name.
		Crash(section != null ? section.name : other.name);
	}

	/// <summary>
	/// Stops the vehicle; for the player's vehicle it shows the crash screen and then the after-run screen.
	/// </summary>
	public void Crash(string cause) {
		// The crashed flag lets a crash happen only once per run, even if a cliff fall and a
		// collision both report one.
		if (crashed)
			return;
		crashed = true;
		rBody.velocity = Vector3.zero;
		rBody.angularVelocity = Vector3.zero;
		if (!IsPlayer())
			return;
		if (!bGhost)
			Analytics.VehicleCrash(cause, transform.position);
		if (myDriver != null)
			CrashEffect.Play(myDriver.crashEffect, transform.position);
		HUDManager.instance.GoToScreen(HUDManager.Screen.Crashed);
		StartCoroutine(AfterCrash());
	}

	IEnumerator AfterCrash() {
		yield return new WaitForSecondsRealtime(2f);
		// When a present is due (time left zero or less) the Present screen is shown, otherwise
		// GameOver.
		HUDManager.instance.GoToScreen(GameData.TimeToNextPresent() <= TimeSpan.Zero ? HUDManager.Screen.Present : HUDManager.Screen.GameOver);
	}
}
