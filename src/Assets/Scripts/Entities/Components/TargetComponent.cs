/*
 * Chooses and keeps the entity this one should attack. Each update applies a valid manual target,
 * then a valid attacker. Every half second it also searches the enemy teams for the closest valid
 * enemy. Every change goes through SetTarget, which fills the TargetSetEvent from CookieManager
 * and broadcasts EntityTargetSet. Death, damage and character-swap events clear or update the
 * stored references, and IsTargetValid holds the one rule set all these paths use.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetComponent : EntityComponentBase
{
    /// <summary>
    /// Seconds between automatic searches. ClearAllTargets sets the timer to this value, so the
    /// first update after a reset searches at once, e.g. 0.5 + 0.016 &gt; 0.5.
    /// </summary>
    private const float SEARCH_TIME = 0.5f;

    public Entity Target { get; private set; }

    // Search timer
    private float searchTimer = 0.0f;

    private float visionRange = 7.0f;
    public float VisionRangeSquared { get; private set; }

    /// <summary>
    /// Setting the range also caches its square, so range checks can compare squared distances
    /// without a square root; a range of 7 gives 49.
    /// </summary>
    public float VisionRange
    {
        get
        {
            return visionRange;
        }
        set
        {
            visionRange = value;
            VisionRangeSquared = visionRange * visionRange;
        }
    }

    /// <summary>
    /// Set from outside. DoUpdate applies it whenever it passes the full validity check, and it is
    /// dropped only when it is invalid even ignoring vision range.
    /// </summary>
    public Entity ManualTarget { get; set; }

    /// <summary>
    /// The entity that last damaged this one. It also makes neutral entities valid targets in
    /// IsTargetValid.
    /// </summary>
    public Entity Attacker { get; private set; }

    public override void RegisterEvents()
    {
        Context.Me.EventManager.RegisterObserver(EventId.EntityDamaged, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.CharacterSwapped, OnEvent);
    }

    public override void Initialize()
    {
        ClearAllTargets();
    }

    public override void OnEvent(EventId eventid, GameEvent args)
    {
        switch (eventid)
        {
            case EventId.EntityDied:
                if (args.Entity != null)
                {
                    // if our target has died
                    if (args.Entity == Target)
                    {
                        SetTarget(null);
                    }

                    // if manual target has died
                    if (args.Entity == ManualTarget)
                    {
                        ManualTarget = null;
                    }

                    // if attacker has died
                    if (args.Entity == Attacker)
                    {
                        Attacker = null;
                    }
                }
                break;
            case EventId.EntityDamaged:
                if (args.Entity != null && args.Entity == this.Entity)
                {
                    // The stored attacker is replaced only when the helper reports this new
                    // attacker as closer to this entity than the current one.
                    var attacker = (args as DamageReceivedEvent).Attacker;

                    // If our entity was attacked, prefer to defend against attacker
                    // If there is already an attacker, check who is closer and switch accordingly
                    if (EntityUtils.IsEntityACloserThanEntityB(this.Entity, attacker, Attacker))
                    {
                        Attacker = attacker;
                    }


                }
                break;
            case EventId.CharacterSwapped:

                // when players swap characters, since the target position might change, we want to clear target
                if (args.Entity != null && args.Entity == Target)
                {
                    SetTarget(null);
                }

                break;
        }
    }

    /// <summary>
    /// Order matters: the attacker is applied after the manual target, so in a frame where both are
    /// valid the attacker becomes Target. SetTarget, and its event, runs on every such frame, not
    /// only when the target changes.
    /// </summary>
    public override void DoUpdate(float dt)
    {
        // Manual targeting
        if (ManualTarget != null)
        {
            if (IsTargetValid(ManualTarget))
            {
                SetTarget(ManualTarget);
            }
            else
            {
                // A manual target outside vision range is kept but not applied; it is cleared only
                // if it also fails the other checks.
                IsManualTargetValid();
            }
        }

        // If our entity has attacker and in range, use attacker as target
        if(Attacker != null)
        {
            if(IsTargetValid(Attacker))
            {
                SetTarget(Attacker);
            }
            else
            {
                Attacker = null;
            }
        }

        //
        // Look for new target
        //
        searchTimer += dt;
        if (searchTimer > SEARCH_TIME)
        {
            searchTimer = 0.0f;
            // The search keeps a Target that is still valid, so it picks a new enemy only once the
            // current one has become invalid.
            FindTarget();
        }
    }

    private void SetTarget(Entity target)
    {
        Target = target;

        var eventRef = Context.Me.CookieManager.TargetSetEvent;
        eventRef.SetParams(this.Entity, Target);
        Context.Me.EventManager.SendEvent(EventId.EntityTargetSet, eventRef);
    }

    public override void Destroy()
    {
        ClearAllTargets();
    }

    public bool IsManualTargetValid()
    {
        if (IsTargetValid(ManualTarget, false))
            return true;
        else
            ManualTarget = null;

        return false;
    }

    /// <summary>
    /// Rechecks the current Target and clears it through SetTarget, broadcasting the change, when
    /// it is no longer valid; WeaponComponent calls this on each update.
    /// </summary>
    public bool IsTargetValid()
    {
        if (IsTargetValid(Target))
            return true;
        else
            SetTarget(null);

        return false;
    }

    public void FindTarget()
    {
        EntityTeam myTeam = Context.Me.TeamManager.GetTeam(this.Entity.TeamId);
        // Teams are tried in list order and the search stops at the first team that yields a
        // target, so an earlier team wins even if a later team has a closer enemy.
        List<EntityTeam> enemyTeams = myTeam.EnemyTeams;

        // Only 1 enemy team for now, supports multiple enemy teams
        for(int i=0; i<enemyTeams.Count; i++)
        {
            if (FindTarget(enemyTeams[i].EntityList))
            {
                break;
            }
        }
    }

    private bool FindTarget(List<Entity> enemyCharacterList)
    {
        // check if enemcy list is valid
        if (enemyCharacterList == null)
            return false;

        // keep current target if valid, otherwise set null
        if (Target != null)
        {
            if (IsTargetValid(Target))
                return true;

            SetTarget(null);
        }

        // If no target, find the closest entity
        var closestTarget = FindClosestTarget(enemyCharacterList);
        if (IsTargetValid(closestTarget))
        {
            SetTarget(closestTarget);
            return true;
        }

        // No target found
        return false;
    }

    /// <summary>
    /// Linear scan of valid enemies by squared distance. The strict comparison keeps the earlier
    /// entity on a tie, and null is returned when no entity is valid.
    /// </summary>
    private Entity FindClosestTarget(List<Entity> enemyCharacterList)
    {
        Entity closestTarget = null;
        float minDistance = float.MaxValue;

        for (var i = 0; i < enemyCharacterList.Count; i++)
        {
            var enemyEntity = enemyCharacterList[i];
            if (IsTargetValid(enemyEntity))
            {
                float distance = GetDistance(enemyEntity);
                if (distance < minDistance)
                {
                    closestTarget = enemyEntity;
                    minDistance = distance;
                }
            }
        }

        return closestTarget;
    }

    // <param name="checkVisionRange">set false to ignore vision range check when checking for manual target</param>
    public bool IsTargetValid(Entity target, bool checkVisionRange = true)
    {
        // A target must be alive and on another team. It must not be neutral or friendly-neutral
        // unless it is the current attacker, and not an empty building site of the friendly or
        // enemy team. It must be visible, targetable if it is a building, and within vision range
        // unless that check is turned off.
        return EntityUtils.IsValidAndAlive(target) && this.Entity.TeamId != target.TeamId 
            && ((target.TeamId != TeamID.Neutral && target.TeamId != TeamID.FriendlyNeutral) || target == Attacker)
            && !EntityUtils.IsBuildingType(target, BuildingType.EmptySite, TeamID.Friendly)
            && !EntityUtils.IsBuildingType(target, BuildingType.EmptySite, TeamID.Enemy)
            && EntityUtils.IsEntityVisible(target)
            && EntityUtils.IsTargetableIfBuilding(target)
            && (!checkVisionRange || (checkVisionRange && IsInVisionRange(target.Position)));
    }

    private float GetDistance(Entity target)
    {
        return (this.Entity.Position - target.Position).sqrMagnitude;
    }

    private bool IsInVisionRange(Vector3 targetPos)
    {
        return (this.Entity.Position - targetPos).sqrMagnitude <= VisionRangeSquared;
    }

    public void ClearAllTargets()
    {
        SetTarget(null);
        ManualTarget = null;
        Attacker = null;
        searchTimer = SEARCH_TIME;
    }

    public void SetAttacker(Entity attacker)
    {
        Attacker = attacker;
    }
}
