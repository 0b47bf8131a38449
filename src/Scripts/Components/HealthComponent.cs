/*
 * Tracks current and maximum health, applies damage and healing, and reports every change as an
 * EntityDamaged event, with healing sent as negative damage. When damage takes health to zero or
 * below, TakeDamage first sends EntityAboutToDie so listeners such as CapturableComponent can
 * restore health, and it dies only if health is still non-positive after that. Die deactivates the
 * entity and announces EntityDied only while the entity is still active.
 */
using UnityEngine;

public class HealthComponent : EntityComponentBase
{
    private const float HEAL_PER_SECOND_AT_BASE = 1f;

    private float healTimer = 0;
    /// <summary>
    /// Set from the BoolValue of EntityReachedBase events that concern this entity. Initialize
    /// resets it to false.
    /// </summary>
    public bool isAtBase = false;

    public HealthComponent()
    {
    }

    public float CurHealth { get; private set; }

    public float MaxHealth { get; private set; }

    public override void OnEvent (EventId eventid, GameEvent args)
    {
        switch (eventid)
        {
            case EventId.EntityReachedBase:
                if (args.Entity != null && args.Entity == Entity)
                {
                    isAtBase = args.BoolValue;
                }
                break;
        }
    }

    public override void Initialize()
    {
        healTimer = 0;
        isAtBase = false;
    }

    public override void RegisterEvents()
    {
        Context.Me.EventManager.RegisterObserver (EventId.EntityReachedBase, OnEvent);
    }

    public override void DoUpdate (float dt)
    {
        if (isAtBase)
        {
        }
    }

    public bool IsAlive
    {
        // An entity is alive only when health is strictly above zero, so exactly 0 counts as dead.
        get { return CurHealth > 0; }
    }

    public void SetAllHealth (float health)
    {
        MaxHealth = health;
        SetCurHealth (health);
    }

    public void SetCurHealth (float health)
    {
        CurHealth = health;
    }

    public void Heal (float amount)
    {
        // Healing is clamped to the maximum, but the event reports the full requested amount. For
        // example, current 90, max 100 and amount 25 ends at 100 while the event reports -25.
        if (CurHealth >= MaxHealth)
        {
            return;
        }

        if (amount > 0)
        {
            SetCurHealth (CurHealth + amount);
            CurHealth = Mathf.Min (CurHealth, MaxHealth);
        }
        else
        {
            return;
        }

        var evt = Context.Me.CookieManager.DamageReceivedEvent;
        evt.SetParams (Entity, null, -amount);
        Context.Me.EventManager.SendEvent (EventId.EntityDamaged, evt);
    }

    public void TakeDamage (float damage, Entity attacker)
    {
        // Non-positive damage leaves health unchanged, but the EntityDamaged event and the death
        // check still run.
        if (damage > 0)
        {
            SetCurHealth (CurHealth - damage);
        }

        var evt = Context.Me.CookieManager.DamageReceivedEvent;
        evt.SetParams (Entity, attacker, damage);
        Context.Me.EventManager.SendEvent (EventId.EntityDamaged, evt);

        if (CurHealth <= 0)
        {
            Context.Me.EventManager.SendEvent (EventId.EntityAboutToDie, evt);

            // Health is checked a second time because an EntityAboutToDie listener may have
            // restored it.
            if (CurHealth <= 0)
            {
                Die();
            }
        }
    }

    public void Die()
    {
        // The IsActive guard means repeated Die calls deactivate the entity and send EntityDied
        // only once.
        if (Entity.IsActive)
        {
            Entity.Deactivate();

            Context.Me.EventManager.SendEvent (EventId.EntityDied, Entity);
        }
    }
}
