/*
 * Renders preview models to sprites, drawing each model from one pool per ItemType. A requested
 * model is skinned, parented at the render position, centred, and framed by fitting the camera's
 * field of view to its bounds. It is then lit by a rig for a single render into a temporary
 * texture, copied into a new Texture2D, and returned to its pool. spritesBeingCreated counts
 * renders in progress.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemPreviewSystem : MonoBehaviour
{
    public static ItemPreviewSystem instance = null;
    public static int spritesBeingCreated;


    public enum ItemType
    {
        MaleCostume, FemaleCostume, Vehicle,
    }

    /// <summary>
    /// Each pool hands out inactive clones of one prefab; the prefab itself is deactivated and
    /// never handed out.
    /// </summary>
    public class ItemPool
    {
        List<ItemPreviewObject> pool;
        ItemPreviewObject prefab;

        public ItemPool(ItemPreviewObject prefab)
        {
            this.pool = new List<ItemPreviewObject>();
            this.prefab = prefab;
            prefab.gameObject.SetActive(false);
        }

        public ItemPreviewObject Get()
        {
            // The first inactive clone is reused; a new clone is made under the prefab's parent
            // only when all are in use.
            var obj = Array.Find(this.pool.ToArray(), poolItem =>
            {
                return !poolItem.gameObject.activeSelf;
            });

            if (obj == null)
            {
                obj = Instantiate<ItemPreviewObject>(this.prefab, this.prefab.transform.parent);
                obj.pool = this;
                obj.Initialize();
                this.pool.Add(obj);
            }

            obj.gameObject.SetActive(true);
            return obj;
        }

        public void Release(ItemPreviewObject obj)
        {
            // Moving the object back under the prefab's parent takes it off the render position,
            // where ConfigureCaptureRig looks for leftovers.
            obj.transform.parent = this.prefab.transform.parent;
            obj.gameObject.SetActive(false);
        }
    }

    private Dictionary<ItemType, ItemPool> itemPreviewPool;

    Transform spawnPoint;
    new Camera camera;

    public const int ITEM_TEX_SIZE = 128;
    public const int ITEM_TEX_SIZE_LOW_MEM = 64;
    public float renderEdgeWidth = .2f;
    public float cameraZ = 8f;

    GameObject lightingRig;

    bool setup = false;

    public void Awake()
    {
        // GetPreviewObject may call Awake early, so this flag stops a second setup.
        if (setup)
            return;

        this.camera = GetComponentInChildren<Camera>(true);
        this.spawnPoint = transform.Find("RenderPosition");
        var poolXform = transform.Find("Pool");
        this.itemPreviewPool = new Dictionary<ItemType, ItemPool>();

        var poolItems = GetComponentsInChildren<ItemPreviewObject>(true);
        // The i-th preview object found under this system, inactive ones included, backs ItemType
        // i, for as many as Pool has children, so their order must match the enum.
        for (int i = 0; i < poolXform.childCount; i++)
        {
            this.itemPreviewPool[(ItemType)i] = new ItemPool(poolItems[i]);
        }

        lightingRig = transform.Find("LightingRig").gameObject;
        instance = this;
        setup = true;
    }

    RenderTexture GetTemporaryRenderTexture(int size)
    {
        // Only the default size is lowered, to 64, and only on devices reporting 512 MB or less;
        // other sizes pass through unchanged.
        if (size == ITEM_TEX_SIZE)
            size = (SystemInfo.systemMemorySize > 512) ? ITEM_TEX_SIZE : ITEM_TEX_SIZE_LOW_MEM;

        return RenderTexture.GetTemporary(size, size, 16, RenderTextureFormat.ARGB32);
    }

    void ConfigureCaptureRig(GameObject obj, float xOffset = 0, float yOffset = 0)
    {
        // Anything left at the render position is released first, so only obj is captured.
        Array.ForEach(
            this.spawnPoint.GetComponentsInChildren<ItemPreviewObject>(), 
            ipo => ipo.Release()
        );

        obj.transform.SetParent(this.spawnPoint);
        obj.transform.localPosition = Vector3.zero;

        var bounds = obj.GetRendererBounds();
        // The bounds are centred on the spawn point in x and y; the Vector2 cast drops z.
        obj.transform.localPosition = -(Vector2)bounds.center;

        float maxSideLen = (bounds.size.x > bounds.size.y) ? bounds.size.x : bounds.size.y;
        // The view spans the larger side plus renderEdgeWidth on each edge at distance cameraZ: a
        // side of 2, an edge of 0.2 and z of 8 give 2·atan(1.2/8), about 17.1 degrees.
        this.camera.fieldOfView = 2.0f * Mathf.Atan((maxSideLen / 2 + renderEdgeWidth) / cameraZ) * Mathf.Rad2Deg;
        this.camera.transform.localPosition = new Vector3(xOffset, yOffset, cameraZ);
        this.camera.enabled = true;
    }

    public Sprite CreateItemSprite(ItemPreviewObject item, int renderSize = ITEM_TEX_SIZE)
    {
        return CreateItemSprite(item.gameObject, item.offset.x, item.offset.y, renderSize);
    }

    public Sprite CreateItemSprite(GameObject obj, float xOffset = 0, float yOffset = 0, int renderSize = ITEM_TEX_SIZE)
    {
        spritesBeingCreated++;
        ConfigureCaptureRig(obj, xOffset, yOffset);

        RenderTexture temp = GetTemporaryRenderTexture(renderSize);

        {
            RenderTexture targettex = temp;
            this.camera.targetTexture = targettex;
            // ReadPixels below reads from RenderTexture.active, so active must point at the target
            // before the copy.
            RenderTexture.active = targettex;
        }

        this.lightingRig.SetActive(true);

        this.camera.Render();
        this.camera.enabled = false;

        this.lightingRig.SetActive(false);

        Texture2D tex = new Texture2D(temp.width, temp.height);
        Rect teximageRect = new Rect(0, 0, temp.width, temp.height);
        tex.ReadPixels(teximageRect, 0, 0);
        tex.Apply();

        {
            // Both references are cleared before the temporary texture is released back to Unity's
            // pool.
            RenderTexture targettex = null;
            this.camera.targetTexture = targettex;
            RenderTexture.active = targettex;
        }
        RenderTexture.ReleaseTemporary(temp);

        ItemPreviewObject previewObject;
        // Preview objects go back to their pool once captured; a plain GameObject stays parented
        // at the render position.
        if (obj.TryGet<ItemPreviewObject>(out previewObject))
        {
            previewObject.Release();
        }

        spritesBeingCreated--;
        return Sprite.Create(tex, teximageRect, new Vector2(0.5f, 0.5f));
    }

    public Sprite CreateItemSprite(ItemType type, int index, int renderSize = ITEM_TEX_SIZE)
    {
        var object_to_spawn = GetPreviewObject(type, index);

        return CreateItemSprite(object_to_spawn.gameObject, object_to_spawn.offset.x, object_to_spawn.offset.y, renderSize);
    }

    public ItemPreviewObject GetPreviewObject(ItemType type, int skinIndex = -1, Material overrideMaterial = null)
    {
        if (!setup) 
            Awake();

        ItemPreviewObject obj_to_spawn = itemPreviewPool[type].Get();

        obj_to_spawn.gameObject.SetActive(true);
        // A skin index of -1 leaves the current skin in place.
        if (skinIndex > -1)
            obj_to_spawn.Skin(skinIndex);

        if (overrideMaterial != null)
        {
            // Every active mesh renderer gets the same shared material.
            var mr = obj_to_spawn.transform.GetComponentsInChildren<MeshRenderer>();
            for (int m = 0; m < mr.Length; m++)
            {
                mr[m].sharedMaterial = overrideMaterial;
            }
        }

        return obj_to_spawn;
    }
}
