/*
 * Fills a pack diorama with previews of a pack's products. Each product id is looked up first
 * among vehicles, then among costumes, and ids matching neither are skipped. Vehicles are
 * instantiated here with physics frozen, while costumes come from the ItemPreviewSystem pool with
 * their Pivot turned off. Each result goes into the first empty item slot, reset to identity pose
 * and unit scale.
 */
using UnityEngine;
using System;

public class PackPreviewObject : MonoBehaviour
{
    public GameObject diorama;

    public Transform[] itemSlots;

    public void Skin(PurchasePacks.Pack pack)
    {
        /* Create the vehicle and costume items in the diorama */
        for (int i = 0; i < pack.productIDs.Length; i++)
        {
            // A vehicle match wins even if a costume shares the same id.
            var item = Array.Find(
            VehicleInfoSet.instance.data,
            vi => vi.id == pack.productIDs[i]);

            if (item != null)
            {
                AssignSkinToSlot(SpawnVehicleForDiorama(item.index));
            }
            else
            {
                /* If it's not a vehicle, it's an item */
                var costumeItem = Array.Find(
                    CostumeInfoSet.instance.data,
                    costume => costume.GetId() == pack.productIDs[i]);

                if (costumeItem != null)
                {
                    AssignSkinToSlot(SpawnCostumeForDiorama(costumeItem.index));
                }
            }
        }
    }

    private Transform SpawnVehicleForDiorama(int index)
    {
        var prefab = VehicleInfoSet.instance.data[index].LoadPrefab();
        var vehicle = Instantiate(prefab, transform);

        vehicle.transform.localPosition = Vector3.zero;
        vehicle.GetComponentInChildren<Rigidbody>().isKinematic = true;
        vehicle.GetComponentInChildren<Rigidbody>().interpolation = RigidbodyInterpolation.None;
        vehicle.GetComponentInChildren<VehicleAbilityManager>().enabled = false;


        foreach (var m in vehicle.GetComponentsInChildren<MeshRenderer>())
        {
            // Renderer objects move to this object's layer, matching the diorama.
            m.gameObject.layer = this.gameObject.layer;
        }


        foreach (var item in vehicle.GetComponentsInChildren<Rigidbody>())
        {
            // Every rigidbody is made kinematic so the display model neither falls nor moves.
            item.isKinematic = true;
        }

        return vehicle.transform;
    }

    private Transform SpawnCostumeForDiorama(int index)
    {
        var costume = CostumeInfoSet.instance.data[index];
        // Driver 0 selects the male costume pool; any other value selects the female one.
        var driverType = (costume.driver == 0) ? ItemPreviewSystem.ItemType.MaleCostume : ItemPreviewSystem.ItemType.FemaleCostume;
        var preview = ItemPreviewSystem.instance.GetPreviewObject(driverType, index);

        /* We have to disable movement for the vehicle item scene */
        preview.GetComponent<Pivot>().enabled = false;

        return preview.transform;
    }

    void AssignSkinToSlot(Transform xf)
    {
        for (int i = 0; i < itemSlots.Length; i++)
        {
            // When every slot is taken, the item stays where it was spawned: vehicles under this
            // object, costumes where the pool left them.
            if (itemSlots[i].childCount == 0)
            {
                xf.SetParent(itemSlots[i]);
                xf.localPosition = Vector3.zero;
                xf.localRotation = Quaternion.identity;
                xf.localScale = Vector3.one;
                return;
            }
        }
    }

    protected void OnReleased()
    {
        // The diorama object is destroyed immediately when one is assigned.
        if (diorama != null)
        {
            DestroyImmediate(diorama.gameObject);
        }
    }
}
