/*
 * Adds or removes one layer from every listed light's culling mask: for layer 8, culling clears
 * bit 256 and unculling sets it. The string overload looks the layer up by name.
 */
using UnityEngine;

public class LightCulling : MonoBehaviour
{
    public Light[] lights;

    public void SetCulling(int layer, bool cull)
    {
        for (int i = 0; i < this.lights.Length; i++)
        {
            if (cull)
                this.lights[i].cullingMask &= ~(1 << layer);
            else
                this.lights[i].cullingMask |= (1 << layer);
        }
    }

    public void SetCulling(string layer, bool cull)
    {
        SetCulling(LayerMask.NameToLayer(layer), cull);
    }
}
