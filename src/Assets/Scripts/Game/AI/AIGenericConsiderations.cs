/*
 * Answers yes-or-no questions about one entity for the AI actions' Evaluate and Perform checks:
 * whether it is moving, has a valid or manual target, carries a resource, has its target in weapon
 * range, and has or stands at a live resource or storage site. Each check returns false when the
 * entity fails EntityUtils.IsValid or lacks the component it reads, except
 * IsMovingToManuallySetPosition, which has no validity check. The site checks read the site
 * entities held in CharacterResourceComponent, so they depend on a site having been stored there
 * first.
 */
using UnityEngine;

public static class AIGenericConsiderations
{
    /// <summary>
    /// The MoveComponent flag is read only after the validity and presence checks pass, so an
    /// invalid entity, or one without movement, counts as not moving.
    /// </summary>
    public static bool IsMoving(Entity entity)
    {
        bool isMoving = false;

        if (EntityUtils.IsValid(entity))
        {
            if (entity.Has<MoveComponent>())
            {
                isMoving = entity.Get<MoveComponent>().IsMoving;
            }
        }

        return isMoving;
    }

    /// <summary>
    /// Short-circuit order matters: TargetComponent is fetched only after IsValid and Has pass, so
    /// IsTargetValid is not called on a missing component.
    /// </summary>
    public static bool HasValidTarget(Entity entity)
    {
        return EntityUtils.IsValid(entity) && 
            entity.Has<TargetComponent>() && 
            entity.Get<TargetComponent>().IsTargetValid();
    }

    public static bool HasValidManualTarget(Entity entity)
    {
        return EntityUtils.IsValid(entity) &&
            entity.Has<TargetComponent>() &&
            entity.Get<TargetComponent>().IsManualTargetValid();
    }

    /// <summary>
    /// True only while the entity moves and its current destination matches the manual destination;
    /// when Get yields no MoveComponent, the result stays false.
    /// </summary>
    public static bool IsMovingToManuallySetPosition(Entity entity)
    {
        bool isMovingToManualPos = false;
        MoveComponent move = entity.Get<MoveComponent>();
        if (move != null)
        {
            // The two positions count as equal within the 0.001 tolerance passed to Utils.IsEqual,
            // so tiny float differences do not break the match.
            bool isManualDestSet = Utils.IsEqual(move.Destination, move.ManualDestination, 0.001f);
            isMovingToManualPos = EntityUtils.IsMoving(entity) && isManualDestSet;
        }

        return isMovingToManualPos;
    }

    public static bool HasResourceInHand(Entity entity)
    {
        return EntityUtils.IsValid(entity) && entity.Has<CharacterResourceComponent>() && entity.Get<CharacterResourceComponent>().HasResourceInHand();
    }

    /// <summary>
    /// Weapon range is tested against the target's current position; with no valid target or no
    /// WeaponComponent the answer is false.
    /// </summary>
    public static bool IsTargetInWeaponRange(Entity entity)
    {
        if (EntityUtils.IsValid(entity) && entity.Has<TargetComponent>() && entity.Get<TargetComponent>().IsTargetValid())
        {
            Entity target = entity.Get<TargetComponent>().Target;
            
            return entity.Has<WeaponComponent>() && entity.Get<WeaponComponent>().IsInWeaponRange(target.Position);
        }

        return false;
    }

    /// <summary>
    /// A stored site reference is not enough on its own: the site must also pass IsValidAndAlive,
    /// so a destroyed site reads as no site.
    /// </summary>
    public static bool HasResourceSite(Entity entity)
    {
        bool hasResourceSite = false;
        if (EntityUtils.IsValid(entity) && entity.Has<CharacterResourceComponent>())
        {
            CharacterResourceComponent characterResource = entity.Get<CharacterResourceComponent>();
            if (characterResource.ResourceSiteEntity != null && EntityUtils.IsValidAndAlive(characterResource.ResourceSiteEntity))
            {
                hasResourceSite = true;
            }
        }

        return hasResourceSite;
    }

    public static bool HasResourceStorageSite(Entity entity)
    {
        bool hasResourceStorageSite = false;
        if (EntityUtils.IsValid(entity) && entity.Has<CharacterResourceComponent>())
        {
            CharacterResourceComponent characterResource = entity.Get<CharacterResourceComponent>();
            if (characterResource.ResourceStorageSiteEntity != null && EntityUtils.IsValidAndAlive(characterResource.ResourceStorageSiteEntity))
            {
                hasResourceStorageSite = true;
            }
        }

        return hasResourceStorageSite;
    }

    /// <summary>
    /// Distance is measured to the point of the site closest to the entity, not to the site's
    /// origin, so a villager standing at the edge of a large building counts as arrived.
    /// </summary>
    public static bool IsAtResourceSite(Entity entity)
    {
        bool isAtResourceSite = false;
        if (EntityUtils.IsValid(entity) && entity.Has<CharacterResourceComponent>())
        {
            CharacterResourceComponent characterResource = entity.Get<CharacterResourceComponent>();
            if (characterResource.ResourceSiteEntity == null || EntityUtils.IsValidAndAlive(characterResource.ResourceSiteEntity) == false)
            {
                isAtResourceSite = false;
            }
            else
            {
                Vector3 closestPointToEntity = EntityUtils.GetClosestPositionToEntity(characterResource.ResourceSiteEntity, entity.Position);
                // Compared against Constants.BUILDING_REACHED_DISTANCE_SQR_CHECK; a missing or
                // dead site has already left the result false without reaching this test.
                if (Utils.HasReachedTarget(entity.Position, closestPointToEntity, Constants.BUILDING_REACHED_DISTANCE_SQR_CHECK))
                {
                    isAtResourceSite = true;
                }
            }
        }

        return isAtResourceSite;
    }

    /// <summary>
    /// Same test as IsAtResourceSite, applied to the stored storage site; keep both in step when
    /// changing the arrival rule.
    /// </summary>
    public static bool IsAtResourceStorageSite(Entity entity)
    {
        bool isAtResourceStorageSite = false;
        if (EntityUtils.IsValid(entity) && entity.Has<CharacterResourceComponent>())
        {
            CharacterResourceComponent characterResource = entity.Get<CharacterResourceComponent>();
            if (characterResource.ResourceStorageSiteEntity == null || EntityUtils.IsValidAndAlive(characterResource.ResourceStorageSiteEntity) == false)
            {
                isAtResourceStorageSite = false;
            }
            else
            {
                Vector3 closestPointToEntity = EntityUtils.GetClosestPositionToEntity(characterResource.ResourceStorageSiteEntity, entity.Position);
                if (Utils.HasReachedTarget(entity.Position, closestPointToEntity, Constants.BUILDING_REACHED_DISTANCE_SQR_CHECK))
                {
                    isAtResourceStorageSite = true;
                }
            }
        }

        return isAtResourceStorageSite;
    }
}
