/*
 * Damage payload naming the damaged entity, its attacker and the amount.
 */
using UnityEngine;

public class DamageReceivedEvent : GameEvent
{
    public float Damage { get; private set; }
    public Entity Attacker { get; private set; }

    public void SetParams(Entity entity, Entity attacker, float damage)
    {
        this.Entity = entity;
        this.Attacker = attacker;
        this.Damage = damage;
    }

    /// <summary>
    /// Zero or negative damage counts as a heal; TeamComponent skips those.
    /// </summary>
    public bool IsHeal()
    {
        return Damage <= 0f;
    }
}
