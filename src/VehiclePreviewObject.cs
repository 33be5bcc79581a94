/*
 * Pooled vehicle preview: Skin instantiates the chosen vehicle prefab as a child, turns off its
 * ability manager and moves its renderers to this object's layer. Turning interaction off rests
 * the pivot, and OnReleased destroys the spawned vehicle when the preview returns to its pool.
 */
using UnityEngine;

public class VehiclePreviewObject : ItemPreviewObject
{
    GameObject vehicle;

    Pivot pivot;

    public override void Initialize()
    {
        this.pivot = GetComponent<Pivot>();
    }

    public override void Skin(int index)
    {
        var prefab = VehicleInfoSet.instance.data[index].LoadPrefab();
        this.vehicle = Instantiate(prefab, transform);
        this.vehicle.transform.localPosition = Vector3.zero;
        this.vehicle.GetComponentInChildren<VehicleAbilityManager>().enabled = false;

        foreach (var m in this.vehicle.GetComponentsInChildren<MeshRenderer>())
        {
            m.gameObject.layer = gameObject.layer;
        }
    }

    public void SetInteractible(bool on)
    {
        this.pivot.interactable = on;
        if (!on)
        {
            this.pivot.Rest();
        }
    }

    public void SetRestAngle(float angle)
    {
        this.pivot.restAngle.y = angle;
    }

    protected override void OnReleased()
    {
        if (vehicle != null)
        {
            DestroyImmediate(vehicle.gameObject);
        }
    }
}
