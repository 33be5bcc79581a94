/*
 * Runs machine guns while the LMG ability is on. Each attached gun's mount moves under the base
 * object, and the ability event starts firing. Switching the ability off, or the vehicle-cliffed
 * event, disables every gun and resets the cycle. Update shows the base and enables the guns on
 * the first firing frame, then fires the guns in turn.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightMachineGuns : MonoBehaviour
{

    public GameObject gunPrefab;
    public LayerMask bulletTravelMask;

    [System.NonSerialized]
    public GameObject baseObject;
    [System.NonSerialized]
    public ObjectPool casingPool;

    bool firing;
    float fireTimer;
    int gunIndex;
    int lastGunIndex = -1;

    List<MachineGun> gunList = new List<MachineGun>();

    public float fireDelay = 0.125f;
    public float fireEffectsDuration = 0.1f;
    public float fireRange = 100;


    void Awake()
    {
        baseObject = transform.Find("LMG_Base").gameObject;
        casingPool = GetComponent<ObjectPool>();
    }

    public void AttachGunToMount(Transform mount)
    {
        GameObject gunObject = Instantiate(gunPrefab, mount.position, mount.rotation);
        gunObject.transform.parent = mount;
        gunObject.GetComponent<AE_DisableObject>().theObject = baseObject;
        gunList.Add(gunObject.GetComponent<MachineGun>());

        // Reparenting the mount makes the gun show and hide along with the base object.
        mount.parent = baseObject.transform;
    }

    void OnEnable()
    {
        VehicleAbilityManager.onPickupStatusChanged += ToggleLMGs;
        Vehicle.onVehicleCliffed += DisableLMGs;
    }

    void OnDisable()
    {
        VehicleAbilityManager.onPickupStatusChanged -= ToggleLMGs;
        Vehicle.onVehicleCliffed -= DisableLMGs;
    }

    void ToggleLMGs(Vehicle.Ability type, bool isOn)
    {
        if (type != Vehicle.Ability.LMG) return;

        if (isOn)
            firing = true;
        else
            DisableLMGs();
    }

    void DisableLMGs()
    {
        // This only acts while firing, so repeated events disable the guns only once.
        if (!firing) return;

        foreach (var gun in this.gunList)
        {
            gun.Disable();
        }

        gunIndex = 0;
        this.lastGunIndex = -1;
        this.fireTimer = 0;
        this.firing = false;
    }

    void Update()
    {
        if (firing)
        {
            if (!this.baseObject.activeSelf)
            {
                this.baseObject.SetActive(true);

                foreach (var gun in this.gunList)
                {
                    gun.Enable();
                }
            }

            // gunList must hold at least one gun here. Within each fireDelay window the current
            // gun fires once, guarded by lastGunIndex, and when the window ends the index moves
            // on: with three guns and 0.125 s, guns 0, 1, 2, 0 fire one after another, one per
            // window.
            if (fireTimer < this.fireDelay)
            {
                if (gunIndex != this.lastGunIndex)
                {
                    gunList[this.gunIndex].Fire();
                    this.lastGunIndex = this.gunIndex;
                }

                fireTimer += Time.deltaTime;
            }
            else
            {
                if (gunList.Count > 1)
                {
                    gunIndex = (gunIndex < gunList.Count - 1) ? gunIndex + 1 : 0;
                }
                else
                {
                    // With a single gun, clearing lastGunIndex lets the same gun fire again in the
                    // next window.
                    this.lastGunIndex = -1;
                }
                this.fireTimer = 0;
            }
        }
    }
}
