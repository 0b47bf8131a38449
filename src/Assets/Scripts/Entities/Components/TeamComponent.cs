/*
 * Tracks the nearest recently damaged teammate and the entity that damaged it, so callers can ask
 * whether to defend. Every non-heal damage event reaches HandleEntityDamaged, which filters for
 * teammates and keeps a single pair. Death events clear either side of the pair.
 * HasTeammateInDanger rechecks teams and distance at call time, reading the vision range from this
 * entity's TargetComponent.
 */
using UnityEngine;

public class TeamComponent : EntityComponentBase
{
    public Entity ClosestAttackedTeammate { get; private set; }
    public Entity ClosestTeammateAttacker { get; private set; }

    public override void Initialize()
    {
        ClosestAttackedTeammate = null;
        ClosestTeammateAttacker = null;
    }

    public bool HasTeammateInDanger()
    {
        // Both entities must still be valid, with the teammate on this team and the attacker on
        // another.
        if(!EntityUtils.IsValid(ClosestAttackedTeammate) || !EntityUtils.IsValid(ClosestTeammateAttacker))
        {
            return false;
        }

        if(ClosestAttackedTeammate.TeamId != this.Entity.TeamId || ClosestTeammateAttacker.TeamId == this.Entity.TeamId)
        {
            return false;
        }

        return IsAttackerInRange();
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.EntityDied);
        ObserveEvent(EventId.EntityDamaged);
        ObserveEvent(EventId.EntityTargetSet);
    }

	public override void OnEvent (EventId eventId, GameEvent args)
	{
		switch(eventId)
        {
            case EventId.EntityDied:
                if(args.Entity != null)
                {
                    if(args.Entity == ClosestAttackedTeammate)
                    {
                        ClosestAttackedTeammate = null;
                    }

                    if(args.Entity == ClosestTeammateAttacker)
                    {
                        ClosestTeammateAttacker = null;
                    }
                }
                break;

            case EventId.EntityDamaged:
                if (args.Entity != null)
                {
                    var damageEvent = args as DamageReceivedEvent;
                    // Heals arrive as damage events with non-positive amounts and are ignored.
                    if (damageEvent.IsHeal() == false)
                    {
                        var attacker = damageEvent.Attacker;
                        HandleEntityDamaged(args.Entity, attacker);
                    }
                }
                break;
        }
	}

    private void HandleEntityDamaged(Entity teammate, Entity attacker)
    {
        // Only damage to a valid teammate by a valid attacker is tracked.
        if(!EntityUtils.IsValid(teammate) || teammate.TeamId != this.Entity.TeamId || !EntityUtils.IsValid(attacker)) {
            return;
        }

        if(attacker.TeamId == this.Entity.TeamId)
        {
            Debug.LogErrorFormat("Attacker is on the same team! Entity: {0}, Attacker: {1}", this.Entity.TypeId, attacker.TypeId);
            return;
        }
        
        // If we already have one, check if new entity is closer
        if(EntityUtils.IsValid(ClosestAttackedTeammate) && EntityUtils.IsValid(ClosestTeammateAttacker))
        {
            // Save distance
            float closestAttackedTeammateDistance = (ClosestAttackedTeammate.Position - this.Entity.Position).sqrMagnitude;
            float teammateDistance = (teammate.Position - this.Entity.Position).sqrMagnitude;

            // Prefer buildings
            bool prefer = true;
            // When the stored teammate is not a building and the new one is, the new pair always
            // wins. Otherwise the new pair wins only if strictly closer, e.g. a stored teammate at
            // squared distance 4 keeps its place against 9 but loses to 1.
            if (!EntityUtils.IsBuilding(ClosestAttackedTeammate) && EntityUtils.IsBuilding(teammate))
            {
                prefer = false;
            }

            if(prefer && closestAttackedTeammateDistance <= teammateDistance)
            {
                // Don't auto defend if another teammate is closer when entity's attacked event is received
                return;
            }
        }

        // Set new teammate
        ClosestAttackedTeammate = teammate;
        ClosestTeammateAttacker = attacker;
    }

    private bool IsAttackerInRange()
    {
        if(!EntityUtils.IsValid(ClosestTeammateAttacker))
        {
            return false;
        }

        // A building under attack counts as in danger at any distance.
        if(EntityUtils.IsBuilding(ClosestAttackedTeammate))
        {
            return true;
        }

        float defenseRadius = this.Entity.Get<TargetComponent>().VisionRange;
        float distance = (this.Entity.Position - ClosestTeammateAttacker.Position).magnitude;
        // Uses true distance, not squared; with vision range 7 and a multiplier of 2 the attacker
        // must be within 14 units.
        return distance <= defenseRadius * DebugEngine.Instance.closestTeammateAttackerVisionMultiplier;
    }
}
