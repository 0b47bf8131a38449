/*
 * Chooses the team storage building nearest to the villager's resource site, not nearest to the
 * villager, and records it as the villager's storage site in one Perform.
 */
using UnityEngine;

public class AIActionFindResourceStorageSite : AIActionBase
{
    public AIActionFindResourceStorageSite()
    {

    }

    /// <summary>
    /// Requires a live resource site, since distances are measured from it, and no live storage
    /// site yet.
    /// </summary>
    public override void Evaluate(out float rank, out float weight)
    {
        rank = 0f;
        weight = 1f;
        if (AIGenericConsiderations.IsMoving(Entity) == false &&
            AIGenericConsiderations.HasResourceStorageSite(Entity) == false &&
            AIGenericConsiderations.HasResourceSite(Entity) &&
            EntityUtils.IsVillagerIdle(Entity) == false)
        {
            rank = 0.5f;
        }
    }

    public override void Perform(float dt)
    {
        base.Perform(dt);

        Entity targetBuilding = null;
        float nearestBuildingDistance = float.PositiveInfinity;

        ResourceType resourceType = ResourceType.Nothing;
        Entity resourceSite = null;
        if (Entity.Has<CharacterResourceComponent>())
        {
            resourceType = Entity.Get<CharacterResourceComponent>().ResourceType;
            resourceSite = Entity.Get<CharacterResourceComponent>().ResourceSiteEntity;
        }

        // Without a live site there is no point to measure from, so the action ends with nothing
        // stored.
        if (EntityUtils.IsValidAndAlive(resourceSite) == false)
        {
            IsDone = true;
            return;
        }

        EntityTeam entityTeam = Context.Me.TeamManager.GetTeam(Entity.TeamId);
        if (entityTeam.EntityList != null)
        {
            for (int e = 0; e < entityTeam.EntityList.Count; ++e)
            {
                Entity teamEntity = entityTeam.EntityList[e];

                // EntityUtils.CanStoreResourceOfType decides, for the villager's resource type,
                // which buildings qualify.
                if (EntityUtils.CanStoreResourceOfType(teamEntity, resourceType))
                {
                    // Example: two storages lie 5 and 20 units from the site but 30 and 4 from the
                    // villager; the first is chosen.
                    float dist = (teamEntity.Position - resourceSite.Position).sqrMagnitude;
                    if (dist < nearestBuildingDistance)
                    {
                        nearestBuildingDistance = dist;
                        targetBuilding = teamEntity;
                    }
                }
            }

            if (targetBuilding != null)
            {
                Entity.Get<CharacterResourceComponent>().SetResourceStorageSiteEntity(targetBuilding);
            }
        }

        // Finishes after one pass whether or not a storage was found.
        IsDone = true;
    }
}
