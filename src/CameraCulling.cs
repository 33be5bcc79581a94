/*
 * Hides or shows one layer on every camera in cameras by clearing or setting that layer's bit in
 * each culling mask; the string overload looks up the layer index by name first.
 */
using UnityEngine;

public class CameraCulling : MonoBehaviour
{
    public Camera[] cameras;

    public void SetCulling( int layer, bool cull )
    {
        for ( int i = 0; i < cameras.Length; ++i )
        {
            if ( cull )
                cameras[ i ].cullingMask &= ~( 1 << layer );
            else
                cameras[ i ].cullingMask |= 1 << layer;
        }
    }

    public void SetCulling( string layer, bool cull )
    {
        SetCulling( LayerMask.NameToLayer( layer ), cull );
    }
}
