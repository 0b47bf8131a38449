/*
 * Picks the nearest building on the villager's own team that produces the villager's resource type
 * and stores it as the villager's resource site, finishing in a single Perform.
 */
using UnityEngine;

public class AIActionFindResourceSite : AIActionBase
{
    public AIActionFindResourceSite()
    {

    }

    /// <summary>
    /// Eligible only for a stationary, non-idle villager without a live site, so a site destroyed
    /// mid-work makes this action rank again.
    /// </summary>
    public override void Evaluate(out float rank, out float weight)
    {
        rank = 0f;
        weight = 1f;
        if (AIGenericConsiderations.IsMoving(Entity) == false &&
            AIGenericConsiderations.HasResourceSite(Entity) == false &&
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

        // Stays Nothing for an entity without CharacterResourceComponent, and the search below
        // then matches buildings whose type is Nothing.
        ResourceType resourceType = ResourceType.Nothing;

        if (Entity.Has<CharacterResourceComponent>())
        {
            resourceType = Entity.Get<CharacterResourceComponent>().ResourceType;
        }

        EntityTeam entityTeam = Context.Me.TeamManager.GetTeam(Entity.TeamId);
        if (entityTeam.EntityList != null)
        {
            for (int e = 0; e < entityTeam.EntityList.Count; ++e)
            {
                Entity teamEntity = entityTeam.EntityList[e];

                if (teamEntity.Has<BuildingResourceComponent>())
                {
                    BuildingResourceComponent buildingResource = teamEntity.Get<BuildingResourceComponent>();
                    // Storage buildings are skipped so that only production sites are chosen.
                    if (buildingResource.IsStorage == false && buildingResource.ResourceType == resourceType)
                    {
                        // Squared distances are enough for ranking; because the comparison is
                        // strictly less-than, the first of two equally near buildings wins.
                        float dist = (teamEntity.Position - Entity.Position).sqrMagnitude;
                        if (dist < nearestBuildingDistance)
                        {
                            nearestBuildingDistance = dist;
                            targetBuilding = teamEntity;
                        }
                    }
                }
            }

            // When nothing matches, the old site reference is left as it was.
            if (targetBuilding != null)
            {
                Entity.Get<CharacterResourceComponent>().SetResourceSiteEntity(targetBuilding);
            }
        }

        // Done even when no site is found; AIBrainComponent then clears the action and queues for
        // evaluation again.
        IsDone = true;
    }
}
