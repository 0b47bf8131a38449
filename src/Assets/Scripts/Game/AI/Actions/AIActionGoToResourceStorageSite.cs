/*
 * Starts movement toward the villager's stored storage site through EntityUtils.MoveTowardsEntity
 * and ends in one Perform. It ranks 0.5 when a live storage site exists and the villager is not
 * yet at it.
 */
using UnityEngine;

public class AIActionGoToResourceStorageSite : AIActionBase
{
    public AIActionGoToResourceStorageSite()
    {

    }

    public override void Evaluate(out float rank, out float weight)
    {
        rank = 0f;
        weight = 1f;
        if (AIGenericConsiderations.IsMoving(Entity) == false &&
            AIGenericConsiderations.HasResourceStorageSite(Entity) &&
            AIGenericConsiderations.IsAtResourceStorageSite(Entity) == false)
        {
            rank = 0.5f;
        }
    }

    public override void Perform(float dt)
    {
        base.Perform(dt);

        Entity targetResourceSite = Entity.Get<CharacterResourceComponent>().ResourceStorageSiteEntity;
        // A storage site that died after evaluation ends the action without any movement.
        if (targetResourceSite == null || EntityUtils.IsValidAndAlive(targetResourceSite) == false)
        {
            IsDone = true;
            return;
        }

        EntityUtils.MoveTowardsEntity(Entity, targetResourceSite);

        IsDone = true;
    }
}
