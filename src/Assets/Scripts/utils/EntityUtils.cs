/*
 * Static helpers that answer questions about entities and act on them through their components.
 * Most checks first test that the entity is non-null and active, then that it has the component,
 * and only then read it, so a missing component yields false or no action. Kind, tag and
 * selectability queries read the CharacterComponent or BuildingComponent. Movement, target and
 * team helpers forward to MoveComponent, TargetComponent, WeaponComponent and TeamComponent.
 * Orientation tests flatten vectors onto the ground plane before comparing directions, and
 * selection reads shared state through Context.Me.
 */
using UnityEngine;

public static class EntityUtils {
    // dot(forward, direction) from which a weapon's target counts as in front
    private const float TARGET_IN_FRONT_DOT_THRESHOLD = 0.9f;

    // ========== STATE ==========
    public static bool IsValid(Entity entity) {
        // Only a non-null, active entity is valid, and most helpers below build on this.
        return entity != null && entity.IsActive;
    }

    public static bool IsValidAndAlive(Entity entity) {
        // Being alive needs a HealthComponent, so a valid entity without one counts as not alive.
        return IsValid(entity) && entity.Has<HealthComponent>() && entity.Get<HealthComponent>().IsAlive;
    }

    public static bool IsEntityVisible(Entity entity) {
        if (entity == null || entity.GO == null || !entity.GO.activeInHierarchy) {
            return false;
        }

        // The entity is hidden when its own GameObject is missing or inactive in the hierarchy.
        // With a view, a missing view object still counts as visible and only an inactive one
        // hides it.
        if (entity.Has<ViewComponent>()) {
            GameObject viewGO = entity.Get<ViewComponent>().ViewGO;
            return viewGO == null || viewGO.activeInHierarchy;
        }

        return true;
    }

    // ========== KINDS ==========
    public static bool IsCharacter(Entity entity) {
        // Characters are told apart only by having a CharacterComponent; the kind checks below add
        // a CharacterType match.
        return entity != null && entity.Has<CharacterComponent>();
    }

    public static bool IsPlayer(Entity entity) {
        return IsCharacterType(entity, CharacterType.Player);
    }

    public static bool IsVillager(Entity entity) {
        return IsCharacterType(entity, CharacterType.Villager);
    }

    public static bool IsWarrior(Entity entity) {
        return IsCharacterType(entity, CharacterType.Warrior);
    }

    // Enemy characters only (not the enemy team's spawn point buildings, nor creeps of other kinds).
    public static bool IsEnemy(Entity entity) {
        return IsCharacterType(entity, CharacterType.Enemy);
    }

    public static bool IsVillagerIdle(Entity entity) {
        // Idle is whatever CharacterResourceComponent.IsIdle reports, so a villager without that
        // component is never idle.
        return IsVillager(entity) && entity.Has<CharacterResourceComponent>() && entity.Get<CharacterResourceComponent>().IsIdle();
    }

    public static bool IsIdleVillager(Entity entity) {
        return IsVillagerIdle(entity);
    }

    public static bool IsBuilding(Entity entity) {
        return entity != null && entity.Has<BuildingComponent>();
    }

    public static bool IsBuildingType(Entity entity, BuildingType buildingType, TeamID teamId) {
        // All three must match, so a building of the right type on another team gives false.
        return IsBuilding(entity) && entity.TeamId == teamId && entity.Get<BuildingComponent>().BuildingType == buildingType;
    }

    public static bool TryGetBuildingType(Entity entity, out BuildingType buildingType) {
        // Nothing is set before the check, so a non-building returns false with
        // BuildingType.Nothing.
        buildingType = BuildingType.Nothing;
        if (!IsBuilding(entity)) {
            return false;
        }

        buildingType = entity.Get<BuildingComponent>().BuildingType;
        return true;
    }

    public static bool IsResourceBuilding(Entity entity) {
        return IsBuilding(entity) && entity.Has<BuildingResourceComponent>();
    }

    public static bool CanStoreResourceOfType(Entity entity, ResourceType resourceType) {
        // Only a valid, live resource building can store anything, and asking for
        // ResourceType.Nothing always gives false.
        if (!IsValidAndAlive(entity) || !IsResourceBuilding(entity) || resourceType == ResourceType.Nothing) {
            return false;
        }

        BuildingResourceComponent buildingResource = entity.Get<BuildingResourceComponent>();
        // A storage building of type Everything takes any resource. For example, a Wood store
        // accepts Wood but not Food, and a non-storage building accepts neither.
        return buildingResource.IsStorage &&
            (buildingResource.ResourceType == resourceType || buildingResource.ResourceType == ResourceType.Everything);
    }

    public static bool IsTargetableIfBuilding(Entity entity) {
        // Non-buildings always pass; only a building can be marked as not targetable.
        return !IsBuilding(entity) || entity.Get<BuildingComponent>().IsTargetable;
    }

    public static bool HasTag(Entity entity, string tag) {
        EntityVO entityVO = GetEntityVO(entity);
        // Tags come from the entity's data row, so an entity that is neither a character nor a
        // building, or that has no tag list, has no tags.
        return entityVO != null && entityVO.Tags != null && entityVO.Tags.Contains(tag);
    }

    // ========== SELECTION ==========
    public static bool IsSelectable(Entity entity) {
        EntityVO entityVO = GetEntityVO(entity);
        return entityVO != null && entityVO.IsSelectable;
    }

    public static bool IsSelected(Entity entity) {
        // The null check matters: with nothing selected, a null entity would otherwise compare
        // equal to the null selection.
        return entity != null && entity == Context.Me.SelectionManager.SelectedEntity;
    }

    public static Entity GetSelectedEntity() {
        return Context.Me.SelectionManager.SelectedEntity;
    }

    // ========== MOVEMENT ==========
    public static bool IsMoving(Entity entity) {
        return IsValid(entity) && entity.Has<MoveComponent>() && entity.Get<MoveComponent>().IsMoving;
    }

    public static void StopMoving(Entity entity) {
        // The move helpers do nothing for an invalid entity or one without a MoveComponent.
        if (IsValid(entity) && entity.Has<MoveComponent>()) {
            entity.Get<MoveComponent>().StopMoving();
        }
    }

    public static void SetDestination(Entity entity, Vector3 destination) {
        if (IsValid(entity) && entity.Has<MoveComponent>()) {
            entity.Get<MoveComponent>().StartMovingTo(destination);
        }
    }

    public static void SetManualDestination(Entity entity, Vector3 destination) {
        if (IsValid(entity) && entity.Has<MoveComponent>()) {
            entity.Get<MoveComponent>().SetManualDestination(destination);
        }
    }

    public static void MoveTowardsEntity(Entity entity, Entity targetEntity) {
        if (!IsValid(entity) || !IsValid(targetEntity)) {
            return;
        }

        // The mover heads for the nearest point on the target's colliders rather than the target's
        // pivot, keeping the mover's own height.
        SetDestination(entity, GetClosestPositionToEntity(targetEntity, entity.Position));
    }

    // The point of the entity's colliders nearest to fromPosition, at fromPosition's height (a place to walk to).
    public static Vector3 GetClosestPositionToEntity(Entity entity, Vector3 fromPosition) {
        // Starting from the entity's position means that with no usable collider the result is
        // that position at fromPosition's height.
        Vector3 closestPosition = entity.Position;
        float closestDistance = float.MaxValue;

        // Colliders on children count too, while disabled and trigger colliders are skipped.
        Collider[] colliders = entity.GO.GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++) {
            Collider collider = colliders[i];
            if (!collider.enabled || collider.isTrigger) {
                continue;
            }

            // ClosestPointOnBounds uses the axis-aligned box. For example, from (10,0,0) to a box
            // spanning x 2 to 4 it gives (4,0,0), a squared distance of 36, compared only
            // horizontally after the y reset.
            Vector3 point = collider.ClosestPointOnBounds(fromPosition);
            point.y = fromPosition.y;
            float distance = (point - fromPosition).sqrMagnitude;
            if (distance < closestDistance) {
                closestDistance = distance;
                closestPosition = point;
            }
        }

        // This is needed again for the case with no collider, where closestPosition is still
        // entity.Position.
        closestPosition.y = fromPosition.y;
        return closestPosition;
    }

    // ========== ORIENTATION ==========
    public static bool IsPositionInFront(Entity entity, Vector3 position, float dotThreshold) {
        // This uses the whole entity's forward, not a turret's.
        return IsPositionInFront(entity.GO.transform, entity.Position, position, dotThreshold);
    }

    public static bool IsTargetInFront(Entity entity, Vector3 targetPosition) {
        GameObject rotatingGO = GetRotatingGOForWeapon(entity);
        // This uses the turret's facing when there is one. A threshold of 0.9 accepts targets
        // within about 26 degrees either side.
        return IsPositionInFront(rotatingGO.transform, entity.Position, targetPosition, TARGET_IN_FRONT_DOT_THRESHOLD);
    }

    public static bool IsPositionTooClose(Entity entity, Vector3 position, float minDistance) {
        // This measures horizontal distance only and compares squares. For example, with
        // minDistance 2, a point 1.5 away gives 2.25 < 4, so it is too close.
        Vector3 diff = position - entity.Position;
        diff.y = 0;
        return diff.sqrMagnitude < minDistance * minDistance;
    }

    // The turret of a tower turns towards the target; any other entity turns as a whole.
    public static GameObject GetRotatingGOForWeapon(Entity entity) {
        // A TurretComponent whose TurretGO is null falls back to the whole entity.
        if (entity.Has<TurretComponent>() && entity.Get<TurretComponent>().TurretGO != null) {
            return entity.Get<TurretComponent>().TurretGO;
        }

        return entity.GO;
    }

    // ========== TARGETS ==========
    public static bool IsTargetValid(Entity entity) {
        return IsValid(entity) && entity.Has<TargetComponent>() && entity.Get<TargetComponent>().IsTargetValid();
    }

    public static bool GetValidTarget(Entity entity, out Entity target) {
        // target stays null whenever false is returned.
        target = null;
        if (!IsTargetValid(entity)) {
            return false;
        }

        target = entity.Get<TargetComponent>().Target;
        return true;
    }

    public static bool IsTargetInWeaponRange(Entity entity, Entity target) {
        // Whether the target is in range is decided by WeaponComponent against the target's
        // position.
        return IsValid(entity) && IsValid(target) && entity.Has<WeaponComponent>() &&
            entity.Get<WeaponComponent>().IsInWeaponRange(target.Position);
    }

    // Sets (or with null clears) the manual target; returns whether it was set.
    public static bool TrySetManualTargetIfValid(Entity entity, Entity target) {
        if (!IsValid(entity) || !entity.Has<TargetComponent>()) {
            return false;
        }

        // Clearing needs only a valid entity with a TargetComponent. Setting also needs
        // IsTargetValid(target, false), and a rejected target leaves the previous manual target in
        // place.
        TargetComponent targetComponent = entity.Get<TargetComponent>();
        if (target == null) {
            targetComponent.ManualTarget = null;
            return true;
        }

        if (!targetComponent.IsTargetValid(target, false)) {
            return false;
        }

        targetComponent.ManualTarget = target;
        return true;
    }

    // True when a is valid and b is not, or a is nearer to entity than b.
    public static bool IsEntityACloserThanEntityB(Entity entity, Entity entityA, Entity entityB) {
        // An invalid A never wins, even against an invalid B, and equal distances also give false.
        if (!IsValid(entity) || !IsValid(entityA)) {
            return false;
        }

        if (!IsValid(entityB)) {
            return true;
        }

        // Squared distances order the same way as distances, without a square root.
        float distanceA = (entityA.Position - entity.Position).sqrMagnitude;
        float distanceB = (entityB.Position - entity.Position).sqrMagnitude;
        return distanceA < distanceB;
    }

    // ========== TEAM ==========
    public static bool HasTeammateInDanger(Entity entity) {
        return IsValid(entity) && entity.Has<TeamComponent>() && entity.Get<TeamComponent>().HasTeammateInDanger();
    }

    public static bool TryGetTeammateInDanger(Entity entity, out Entity teammate, out Entity attacker) {
        teammate = null;
        attacker = null;
        if (!HasTeammateInDanger(entity)) {
            return false;
        }

        // teammate and attacker are read only after HasTeammateInDanger passes; otherwise both
        // stay null.
        TeamComponent team = entity.Get<TeamComponent>();
        teammate = team.ClosestAttackedTeammate;
        attacker = team.ClosestTeammateAttacker;
        return true;
    }

    // ========== PRIVATE ==========
    private static bool IsCharacterType(Entity entity, CharacterType characterType) {
        return IsCharacter(entity) && entity.Get<CharacterComponent>().CharacterType == characterType;
    }

    private static EntityVO GetEntityVO(Entity entity) {
        // The character check comes first, so an entity with both components uses its CharacterRow
        // rather than the building's DataVO.
        if (IsCharacter(entity)) {
            return entity.Get<CharacterComponent>().CharacterRow;
        }
        if (IsBuilding(entity)) {
            return entity.Get<BuildingComponent>().DataVO;
        }
        return null;
    }

    private static bool IsPositionInFront(Transform rotatingTransform, Vector3 fromPosition, Vector3 position, float dotThreshold) {
        // Both vectors lose their height, so height differences and a tilted transform don't
        // change the result.
        Vector3 direction = position - fromPosition;
        direction.y = 0;
        Vector3 forward = rotatingTransform.forward;
        forward.y = 0;

        // a position on top of the entity is neither in front nor behind it
        if (direction.sqrMagnitude < 0.0001f || forward.sqrMagnitude < 0.0001f) {
            return true;
        }

        // The dot of two unit vectors is the cosine of their angle. So 0.9 accepts about 26
        // degrees either way, and 0 accepts the whole front half.
        return Vector3.Dot(forward.normalized, direction.normalized) >= dotThreshold;
    }
}
