/*
 * Keeps a building's resource type, a finite stock that is collected one unit at a time, and the
 * single worker villager bound to it. CollectResource takes one unit and sends
 * ResourceCollectedHalfCapacity at the moment the stock crosses half. When that worker deposits
 * while the stock is empty, the building dies. A resource site with no living worker sends
 * WorkerVillagerNeeded from DoUpdate on a repeating delay. SetWorker links both sides by writing
 * this building's type and entity into the worker's CharacterResourceComponent, and HasWorker
 * checks that this link still points back here.
 */
using UnityEngine;

public class BuildingResourceComponent : EntityComponentBase
{
    private const float WORKER_RESPAWN_DELAY = 2f;

    /// <summary>
    /// Seconds left until the next worker request. It starts at 0 and Initialize does not reset it,
    /// so the first update without a worker sends a request at once, then one every
    /// WORKER_RESPAWN_DELAY seconds.
    /// </summary>
    private float workerRespawnTimer;


    public BuildingResourceComponent()
    {
        ResourceType = ResourceType.Nothing;
    }

    public ResourceType ResourceType { get; private set; }

    public bool IsStorage { get; private set; }

    public Entity Worker { get; private set; }

    public int ResourceMaxAmount { get; private set; }

    public int ResourceCurrentAmount { get; private set; }

    public override void Initialize()
    {
        base.Initialize();
        Worker = null;
        // Initialize refills the stock to the maximum set earlier through SetResourceAmount.
        ResourceCurrentAmount = ResourceMaxAmount;
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();

        Context.Me.EventManager.RegisterObserver (EventId.ResourceDeposited, OnEvent);
        ObserveEvent (EventId.EntityDied);
    }

    public override void OnEvent (EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.ResourceDeposited:
                // The building is removed only on the deposit that follows the last collected
                // unit, so the worker finishes delivering the final load before the site
                // disappears.
                if (args.Entity != null && args.Entity == Worker)
                {
                    if (ResourceCurrentAmount <= 0)
                    {
                        Entity.Get<HealthComponent> ().Die ();
                    }
                }
                break;

            case EventId.EntityDied:
                if (args.Entity != null && args.Entity == Worker)
                {
                    Worker = null;
                }
                break;
        }
    }

    public void SetResourceType (ResourceType type, bool isStorage)
    {
        ResourceType = type;
        IsStorage = isStorage;
    }

    public void SetResourceAmount (int resourceAmount)
    {
        ResourceMaxAmount = resourceAmount;
        ResourceCurrentAmount = ResourceMaxAmount;
    }

    public int CollectResource()
    {
        if (ResourceCurrentAmount > 0)
        {
            // The ratio is measured before and after the decrement so the event fires only on the
            // crossing. With a max of 10, going from 6 to 5 gives 0.6 then 0.5 and fires; going
            // from 5 to 4 gives 0.5 then 0.4 and does not fire.
            var prevPercent = (float)ResourceCurrentAmount / ResourceMaxAmount;
            ResourceCurrentAmount -= 1;
            var curPercent = (float)ResourceCurrentAmount / ResourceMaxAmount;

            if (prevPercent > 0.5f && curPercent <= 0.5f)
            {
                Context.Me.EventManager.SendEvent (EventId.ResourceCollectedHalfCapacity, Entity);
            }

            return 1;
        }

        return 0;
    }


    public bool IsResourceSiteBuilding()
    {
        // Storage buildings and buildings with no resource type are not collection sites, so they
        // never request workers.
        return ResourceType != ResourceType.Nothing && !IsStorage;
    }

    public void SetWorker (Entity worker)
    {
        var charResComp = worker.Get<CharacterResourceComponent> ();
        charResComp.SetResourceType (ResourceType);
        charResComp.SetResourceSiteEntity (Entity);

        Worker = worker;
    }

    public bool HasWorker()
    {
        // A living Worker reference is not enough, because the villager may have been given
        // another site since, so its ResourceSiteEntity must still be this building.
        return EntityUtils.IsValidAndAlive (Worker) && Worker.Has<CharacterResourceComponent> () &&
               Worker.Get<CharacterResourceComponent> ().ResourceSiteEntity == Entity;
    }

    public override void DoUpdate (float dt)
    {
        base.DoUpdate (dt);

        // The countdown runs only while a collection site lacks a valid, living worker. It is left
        // as is while a worker exists.
        if (!EntityUtils.IsValidAndAlive (Worker) && IsResourceSiteBuilding())
        {
            workerRespawnTimer -= dt;
            if (workerRespawnTimer <= 0)
            {
                workerRespawnTimer = WORKER_RESPAWN_DELAY;
                Context.Me.EventManager.SendEvent (EventId.WorkerVillagerNeeded, Entity);
            }
        }
    }
}
