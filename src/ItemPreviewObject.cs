/*
 * Base for pooled preview models: Skin applies an index, and Release hands the object back to its
 * pool and then runs OnReleased.
 */
using UnityEngine;

public abstract class ItemPreviewObject : MonoBehaviour
{
    public ItemPreviewSystem.ItemPool pool;
    public Vector2 offset = new Vector2(0, 0);

    public abstract void Skin(int index);

    public virtual void Initialize() { }

    public void Release()
    {
        pool.Release(this);
        OnReleased();
    }

    protected virtual void OnReleased() { }
}
