/*
 * Holds a villager's gathering job: its resource type, the amount in hand, the site it collects
 * from and the storage it delivers to. It also shows the matching tool and carried item under the
 * model's "Hand_R" object. Events drive the visuals: collection start shows the tool, the
 * about-to-carry event hides it, and the animation events "Villager|Carry" and "Villager|Putdown"
 * show and hide the carried item. BecomeIdle clears the whole job and sends VillagerBecameIdle;
 * this runs on Initialize and when the collection site dies. BuildingResourceComponent.SetWorker
 * fills in the type and site, and DepositResource passes the carried amount on through
 * ResourceReceivedFromEntity.
 */
using UnityEngine;

public class CharacterResourceComponent : EntityComponentBase
{
    private const string VILLAGER_AXE = "Axe";
    private const string VILLAGER_PICKAXE = "PickAxe";
    private const string VILLAGER_RAKE = "Rake";

    private const string ITEM_FOOD = "Item_Food";
    private const string ITEM_WOOD = "Item_Wood";
    private const string ITEM_STONE = "Item_Stone";

    /// <summary>
    /// These are compared against the StringValue of VillagerAnimationEventReceived events for this
    /// villager.
    /// </summary>
    private const string ANIMATION_EVENT_CARRY = "Villager|Carry";
    private const string ANIMATION_EVENT_PUTDOWN = "Villager|Putdown";

    /// <summary>
    /// These are looked up once in Initialize and may stay null when the model has no matching
    /// child, which is why every show and hide checks for null.
    /// </summary>
    private GameObject toolAxeGO;
    private GameObject toolPickAxeGO;
    private GameObject toolRakeGO;

    private GameObject itemFoodGO;
    private GameObject itemWoodGO;
    private GameObject itemStoneGO;


    public CharacterResourceComponent()
    {
    }

    public ResourceType ResourceType { get; private set; }

    public int ResourceAmount { get; private set; }

    public Entity ResourceSiteEntity { get; private set; }

    public Entity ResourceStorageSiteEntity { get; private set; }


    public override void Initialize()
    {
        // BecomeIdle runs before the lookups below, so on a first Initialize its hide calls find
        // null fields. The explicit hide calls after the lookups cover that case. It also sends
        // VillagerBecameIdle on every Initialize.
        BecomeIdle();

        if (Entity.GO != null)
        {
            var handRGO = Utils.FindGameObject (Entity.GO, "Hand_R");

            toolAxeGO = Utils.FindGameObject (handRGO, VILLAGER_AXE);
            toolPickAxeGO = Utils.FindGameObject (handRGO, VILLAGER_PICKAXE);
            toolRakeGO = Utils.FindGameObject (handRGO, VILLAGER_RAKE);

            itemFoodGO = Utils.FindGameObject (handRGO, ITEM_FOOD);
            itemWoodGO = Utils.FindGameObject (handRGO, ITEM_WOOD);
            itemStoneGO = Utils.FindGameObject (handRGO, ITEM_STONE);

            HideTools();
            HideResourceItems();
        }
    }

    private void HideResourceItems()
    {
        if (itemFoodGO != null)
        {
            itemFoodGO.SetActive (false);
        }
        if (itemWoodGO != null)
        {
            itemWoodGO.SetActive (false);
        }
        if (itemStoneGO != null)
        {
            itemStoneGO.SetActive (false);
        }
    }

    private void HideTools()
    {
        if (toolAxeGO != null)
        {
            toolAxeGO.SetActive (false);
        }
        if (toolPickAxeGO != null)
        {
            toolPickAxeGO.SetActive (false);
        }
        if (toolRakeGO != null)
        {
            toolRakeGO.SetActive (false);
        }
    }

    private void ShowResourceItem (bool show)
    {
        // Only the item matching the current type is toggled. With ResourceType.Nothing, no object
        // changes.
        switch (ResourceType)
        {
            case ResourceType.Food:
                if (itemFoodGO != null)
                {
                    itemFoodGO.SetActive (show);
                }
                break;

            case ResourceType.Wood:
                if (itemWoodGO != null)
                {
                    itemWoodGO.SetActive (show);
                }
                break;

            case ResourceType.Stone:
                if (itemStoneGO != null)
                {
                    itemStoneGO.SetActive (show);
                }
                break;
        }
    }

    private void ShowTool (bool show)
    {
        // Tools map to types as follows: Food uses the rake, Wood the axe, and Stone the pickaxe.
        switch (ResourceType)
        {
            case ResourceType.Food:
                if (toolRakeGO != null)
                {
                    toolRakeGO.SetActive (show);
                }
                break;

            case ResourceType.Wood:
                if (toolAxeGO != null)
                {
                    toolAxeGO.SetActive (show);
                }
                break;

            case ResourceType.Stone:
                if (toolPickAxeGO != null)
                {
                    toolPickAxeGO.SetActive (show);
                }
                break;
        }
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();

        Context.Me.EventManager.RegisterObserver (EventId.EntityInitialized, OnEvent);
        Context.Me.EventManager.RegisterObserver (EventId.EntityDied, OnEvent);
        Context.Me.EventManager.RegisterObserver (EventId.ResourceCollectionStarted, OnEvent);
        Context.Me.EventManager.RegisterObserver (EventId.ResourceCollectionAboutToCarryItem, OnEvent);
        Context.Me.EventManager.RegisterObserver (EventId.VillagerAnimationEventReceived, OnEvent);
    }

    public override void OnEvent (EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.EntityInitialized:
                // This case is not filtered to this villager: any newly initialized entity is
                // treated as a possible storage site. If both current sites are alive, the new
                // entity can store this type, and it is closer to the collection site than the
                // current storage, the storage link is cleared. For example, a storage 20 units
                // from the site and a new one 12 away clears the link.
                Entity villagerEntity = args.Entity;

                if (EntityUtils.IsValidAndAlive (ResourceStorageSiteEntity) &&
                    EntityUtils.IsValidAndAlive (ResourceSiteEntity) &&
                    EntityUtils.CanStoreResourceOfType (villagerEntity, ResourceType) &&
                    Vector3.Distance (villagerEntity.Position, ResourceSiteEntity.Position) <
                    Vector3.Distance (ResourceStorageSiteEntity.Position, ResourceSiteEntity.Position))
                {
                    // the new storage site is closer than the one currently used, so it will be used for delivery
                    SetResourceStorageSiteEntity (null);
                }
                break;

            case EventId.EntityDied:
                Entity ent = args.Entity;

                // Losing the storage only unsets the delivery target and keeps the job. Losing the
                // collection site abandons the whole job through BecomeIdle.
                if (ent == ResourceStorageSiteEntity)
                {
                    SetResourceStorageSiteEntity (null);
                }
                else if (ent == ResourceSiteEntity)
                {
                    BecomeIdle();
                }
                break;

            case EventId.ResourceCollectionStarted:
                if (args.Entity != null && args.Entity == Entity)
                {
                    ShowTool (true);
                }
                break;

            case EventId.ResourceCollectionAboutToCarryItem:
                if (args.Entity != null && args.Entity == Entity)
                {
                    ShowTool (false);
                }
                break;

            case EventId.VillagerAnimationEventReceived:
                if (args.Entity != null && args.Entity == Entity)
                {
                    if (args.StringValue == ANIMATION_EVENT_CARRY)
                    {
                        ShowResourceItem (true);
                    }
                    else if (args.StringValue == ANIMATION_EVENT_PUTDOWN)
                    {
                        ShowResourceItem (false);
                    }
                }
                break;
        }
    }

    public void BecomeIdle()
    {
        HideTools();
        HideResourceItems();
        SetResourceSiteEntity (null);
        SetResourceStorageSiteEntity (null);
        SetResourceType (ResourceType.Nothing);
        SetResourceAmount (0);
        // Listeners are told each time the job is cleared, including during Initialize.
        Context.Me.EventManager.SendEvent (EventId.VillagerBecameIdle, Entity);
    }

    public bool IsIdle()
    {
        // Being idle depends only on the resource type, not on whether a site is set.
        return ResourceType == ResourceType.Nothing;
    }

    public void SetResourceType (ResourceType type)
    {
        ResourceType = type;
    }

    public void SetResourceSiteEntity (Entity entity)
    {
        ResourceSiteEntity = entity;
    }

    public void SetResourceStorageSiteEntity (Entity entity)
    {
        ResourceStorageSiteEntity = entity;
    }

    public void SetResourceAmount (int amount)
    {
        ResourceAmount = amount;
    }

    public void DepositResource()
    {
        // Nothing is sent when the hand is empty. The event object comes from CookieManager and is
        // filled in before sending, and the amount is zeroed only after the send, so listeners see
        // the carried amount.
        if (ResourceAmount > 0)
        {
            var evt = Context.Me.CookieManager.ResourceEvent;
            evt.SetParams (Entity, ResourceType, ResourceAmount);
            Context.Me.EventManager.SendEvent (EventId.ResourceReceivedFromEntity, evt);
            ResourceAmount = 0;
        }
    }

    public override void DoUpdate (float dt)
    {
    }

    public bool HasResourceInHand()
    {
        return ResourceAmount > 0;
    }
}
