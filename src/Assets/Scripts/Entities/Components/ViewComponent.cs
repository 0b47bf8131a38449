/*
 * Owns an entity's visual GameObject. It instantiates a prefab chosen from the entity's data row,
 * parents it under the entity, and can swap it for a half-resource variant. The row and the chosen
 * array index are kept so the half-resource event can pick the matching prefab. Initialization and
 * death events turn the view's capsule collider on and off.
 */
using UnityEngine;

public class ViewComponent : EntityComponentBase
{
    public string AssetId { get; private set; }
    /// <summary>
    /// Index of the chosen prefab in PrefabArray, or -1 when the single Prefab field was used,
    /// which turns off the half-resource swap.
    /// </summary>
    private int PrefabIndex { get; set; }

    public GameObject ViewGO { get; private set; }

    private EntityVO entityVoRow;

    /// <summary>
    /// Set when the half-resource view is shown, so the next SetView(row) replaces it with a full
    /// view instead of keeping it.
    /// </summary>
    private bool hasDepletedHalfResources = false;

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
        Context.Me.EventManager.RegisterObserver(EventId.ResourceCollectedHalfCapacity, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.EntityInitialized, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.EntityInitialized:
                if (args.Entity != null && args.Entity == this.Entity)
                {
                    EnableCharacterCollider(true);
                }
                break;
            case EventId.EntityDied:
                if (args.Entity != null && args.Entity == this.Entity)
                {
                    EnableCharacterCollider(false);
                }
                break;
            case EventId.ResourceCollectedHalfCapacity:
                if (args.Entity != null && args.Entity == this.Entity)
                {
                    hasDepletedHalfResources = true;
                    SetHalfResourceView();
                }
                break;
        }
    }

    private void EnableCharacterCollider(bool enable)
    {
        // If the view or its collider is missing, nothing changes.
        var col = ViewGO != null ? ViewGO.GetComponent<CapsuleCollider>() : null;
        if(ViewGO != null && col != null)
        {
            col.enabled = enable;
        }
    }

    public void SetView(EntityVO row)
    {
        // Save data row in case we need to swap prefabs
        entityVoRow = row;

        string assetName = null;
        int index = -1;
        if(!string.IsNullOrEmpty(row.Prefab))
        {
            assetName = row.Prefab;
        }
        else if(row.PrefabArray != null && row.PrefabArray.Count > 0)
        {
            // Integer Random.Range excludes the upper bound, so three entries give index 0, 1 or
            // 2.
            index = Random.Range(0, row.PrefabArray.Count);
            assetName = row.PrefabArray[index];
        }
        PrefabIndex = index;

        if (!string.IsNullOrEmpty(assetName))
        {
            // An existing view is normally kept. Only after a half-resource swap is it replaced,
            // and the flag is then cleared.
            bool overrideExistingHalfResourceView = hasDepletedHalfResources;

            SetView(Constants.RESOURCES_ENTITIES, assetName, overrideExistingHalfResourceView);
            if(overrideExistingHalfResourceView)
            {
                hasDepletedHalfResources = false;
            }
        }
    }

    public void SetView(string assetType, string assetId)
    {
        SetView(assetType, assetId, false);
    }

    private void SetHalfResourceView()
    {
        if(this.entityVoRow == null)
        {
            return;
        }

        if(PrefabIndex == -1)
        {
            return;
        }

        var row = this.entityVoRow;
        // The half-resource array runs parallel to PrefabArray; an index past its end or an empty
        // entry leaves the current view in place.
        if(row.HalfHealthPrefabArray != null && row.HalfHealthPrefabArray.Count > PrefabIndex)
        {
            var halfResourceassetName = row.HalfHealthPrefabArray[PrefabIndex];
            if(!string.IsNullOrEmpty(halfResourceassetName))
            {
                SetView(Constants.RESOURCES_ENTITIES, halfResourceassetName, true);
            }
        }
    }

    private void SetView(string assetType, string assetId, bool overrideExisting)
    {
        // Without override the first view stays, and later calls do nothing.
        if (ViewGO != null && !overrideExisting)
        {
            return;
        }

        if(ViewGO != null)
        {
            // Deactivating first hides the old view at once, because Destroy takes effect later in
            // the frame.
            ViewGO.SetActive(false);
            GameObject.Destroy(ViewGO);
        }

        AssetId = assetId;
        GameObject prefabGO = Context.Me.AssetManager.GetPrefab(assetType, assetId);
        ViewGO = GameObject.Instantiate(prefabGO);
        ViewGO.name = assetId;

        // AnimationEventRelay
        ViewGO.AddComponent<AnimationEventObject>();

        // rigidbody is to enable collision events
        if (EntityUtils.IsCharacter(this.Entity))
        {
            var rigidbody = ViewGO.AddComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;
        }

        ViewGO.transform.parent = this.Entity.GO.transform;
        ViewGO.transform.localPosition = Vector3.zero;
        ViewGO.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Adopts an existing object as the view without instantiating it, parenting it or adding
    /// components.
    /// </summary>
    public void SetDebugViewGO(GameObject go)
    {
        ViewGO = go;
        AssetId = go.name;
    }
}
