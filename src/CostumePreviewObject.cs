/*
 * Pooled costume preview: Initialize caches the child Costume, found even when inactive, and the
 * Pivot; Skin passes the index to the costume, and turning interaction off also rests the pivot.
 */
using UnityEngine;

public class CostumePreviewObject : ItemPreviewObject
{
    Costume costume;
    Pivot pivot;

    public override void Initialize()
    {
        this.costume = GetComponentInChildren<Costume>(true);
        this.pivot = GetComponent<Pivot>();
    }

    public override void Skin(int index)
    {
        this.costume.SetCostume(index);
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
}
