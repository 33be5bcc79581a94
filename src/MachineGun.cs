/*
 * Drives one gun barrel. Enable finds the parent LightMachineGuns and plays the deploy animation.
 * Each Fire shows the muzzle flash, raycasts for a spark where the shot lands, and ejects a
 * casing. Update hides the flash once the parent's effect duration has run out.
 */
using UnityEngine;

/// <summary>
/// One LMG barrel on a vehicle mount; settings come from the parent LightMachineGuns.
/// </summary>
public class MachineGun : MonoBehaviour {
	public GameObject muzzleFlash;
	public Transform casingEject;

	LightMachineGuns lmg;
	float flashTime;

	public void Enable() {
		lmg = GetComponentInParent<LightMachineGuns>();
		Animator anim = GetComponent<Animator>();
		if (anim != null)
			anim.SetTrigger("Deploy");
	}

	public void Fire() {
		// Fire can run before Enable, so the parent settings are looked up here when they are
		// missing.
		if (lmg == null)
			lmg = GetComponentInParent<LightMachineGuns>();
		if (muzzleFlash != null) {
			muzzleFlash.SetActive(true);
			// Each shot restarts the countdown, so during steady fire the flash stays on until
			// fireEffectsDuration after the last shot.
			flashTime = lmg.fireEffectsDuration;
		}
		RaycastHit hit;
		if (Physics.Raycast(transform.position, transform.forward, out hit, lmg.fireRange, lmg.bulletTravelMask) && FXManager.instance != null)
			FXManager.instance.CreateFX(FXManager.FXType.Spark, hit.point, Quaternion.LookRotation(hit.normal));
		if (lmg.casingPool != null) {
			// The casing spawns from the parent's shared pool at casingEject, or at the barrel
			// itself when none is set.
			Transform e = casingEject != null ? casingEject : transform;
			lmg.casingPool.Spawn(e.position, e.rotation);
		}
	}

	public void Disable() {
		Animator anim = GetComponent<Animator>();
		if (anim != null && anim.enabled)
			anim.SetTrigger("Retract");
		else
			GetComponent<AE_DisableObject>().DisableObject();
		if (muzzleFlash != null)
			muzzleFlash.SetActive(false);
	}

	void Update() {
		// Zero or less means no flash is being timed. For example, a duration of 0.05 at 60 fps
		// hides the flash after about three frames.
		if (flashTime <= 0f)
			return;
		flashTime -= Time.deltaTime;
		if (flashTime <= 0f && muzzleFlash != null)
			muzzleFlash.SetActive(false);
	}
}
