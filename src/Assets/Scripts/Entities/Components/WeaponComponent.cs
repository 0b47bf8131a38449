/*
 * Runs an entity's attack cycle. While TargetComponent reports a valid target, a cooldown timer
 * paces automatic attacks; UI buttons trigger attacks for the selected entity. A ready attack
 * broadcasts EntityWeaponReadyToFire for animation, and the animation's attack event then lands
 * the hit: a projectile is spawned or melee damage is applied. ProjectileNoAnim weapons fire at
 * the ready step instead, so they never wait for an animation.
 */
using UnityEngine;

public class WeaponComponent : EntityComponentBase
{
    private const string specialAttackCostId = "costWarriorSpecialAttack";

    public WeaponType WeaponType { get; set; }
    public float WeaponRange { get; set; }

    /// <summary>
    /// Defaults until a factory copies values from data. Range checks read WeaponRangeSquared, so
    /// it must be kept as the square of WeaponRange, e.g. 8 gives 64.
    /// </summary>
    public float AttackPower = 10f;
    public float CooldownTime = 1.0f;
    public float WeaponRangeSquared = 8f*8f;

    private float cooldownTimer = 0.0f;

    private GameObject gunLocator;

    public override void RegisterEvents()
    {
        Context.Me.EventManager.RegisterObserver(EventId.AnimationEventAttackReceived, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.AnimationEventSpecialAttackReceived, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.UIAttackButtonClicked, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.UISpecialAttackButtonClicked, OnEvent);
    }

    public override void OnEvent(EventId eventid, GameEvent args)
    {
        switch (eventid)
        {
            case EventId.UISpecialAttackButtonClicked:
                if (EntityUtils.IsSelected(this.Entity))
                {
                    OnReadyToSpecialAttack();                    
                }
                break;
            case EventId.AnimationEventSpecialAttackReceived:
                if (args.Entity != null && args.Entity == this.Entity)
                {
                    PerformSpecialAttack();
                }
                break;
            case EventId.UIAttackButtonClicked:
                if (EntityUtils.IsSelected(this.Entity))
                {
                    OnReadyToAttack();
                }
                break;
            case EventId.AnimationEventAttackReceived:
                if (args.Entity != null && args.Entity == this.Entity)
                {
                    PerformAttack();
                }
                break;
        }
    }

    public override void Initialize()
    {
        gunLocator = Utils.FindGameObject(this.Entity.GO, "locator_gun");
        // Each instance gets its own cooldown between 1.0 and 1.2 seconds; configuring from data
        // overwrites it.
        CooldownTime = Random.Range(1.0f, 1.2f);
    }

    /// <summary>
    /// IsTargetValid also clears an invalid target, and the cooldown advances only while a target
    /// is valid.
    /// </summary>
    public override void DoUpdate(float dt)
    {
        // If we have a valid target
        if (this.Entity.Get<TargetComponent>().IsTargetValid())
        {
            var target = this.Entity.Get<TargetComponent>().Target;

            // Prepare for attack
            cooldownTimer += dt;
            if (cooldownTimer > CooldownTime)
            {
                // The timer resets even when no attack follows, so a target out of range or not in
                // front waits a full cooldown before the next try.
                cooldownTimer = 0.0f;

                Vector3 targetPosition = target.Position;

                bool canAttack = true;
                // In third-person view the selected character skips automatic attacks and attacks
                // only through UIAttackButtonClicked.
                if (Context.Me.GameplayManager.IsThirdPersonView())
                {
                    if(EntityUtils.IsSelected(this.Entity))
                    {
                        canAttack = false; // if in third person view, and character is swapped
                    }
                }
                
                if(canAttack)
                {
                    if(EntityUtils.IsTargetInFront(this.Entity, targetPosition) && IsInWeaponRange(targetPosition))
                    {
                        OnReadyToAttack();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Projectile weapons that use an animation only send the event here; they fire later from
    /// PerformAttack.
    /// </summary>
    private void OnReadyToAttack()
    {
        // Projectile fires on ready to attack, agnostic of anim or not
        if (WeaponType == WeaponType.ProjectileNoAnim)
        {
            ShootProjectile();
        }
        else if (WeaponType == WeaponType.Melee)
        {
            if(Context.Me.GameplayManager.IsThirdPersonView())
            {
                Context.Me.EventManager.SendEvent(EventId.PlaySFX, this.Entity.AudioSource, "MeleeSwordWhoosh");
            }
        }

        // Notify attack animation
        Context.Me.EventManager.SendEvent(EventId.EntityWeaponReadyToFire, this.Entity);
    }

    private void OnReadyToSpecialAttack()
    {
        Context.Me.EventManager.SendEvent(EventId.EntitySpecialReadyToFire, this.Entity);
    }

    private void PerformAttack()
    {
        // Callback found in animation
        if(WeaponType == WeaponType.Projectile)
        {
            ShootProjectile();
        }
        else if(WeaponType == WeaponType.Melee)
        {
            DoMeleeDamage();
        }
    }

    private void PerformSpecialAttack()
    {
        // The heal is three times AttackPower, e.g. 10 gives 30. It happens only when the cost is
        // affordable, and before the cost is consumed.
        var cost = Context.Me.ResourceManager.IsCostAffordable(specialAttackCostId);
        if(cost)
        {
            Utils.PlayVFX("vfxSpecialAttackWarrior", this.Entity.Position, Quaternion.identity);
            Context.Me.EventManager.SendEvent(EventId.PlaySFX, this.Entity.AudioSource, "WarriorAbility");
            var healthComponent = this.Entity.Get<HealthComponent>();
            healthComponent.Heal(AttackPower*3);
            Context.Me.ResourceManager.TryConsumingCost(specialAttackCostId, this.Entity);
        }
    }

    private void ShootProjectile()
    {
        // Checked again because the target may have become invalid between the ready step and the
        // animation callback.
        if (!this.Entity.Get<TargetComponent>().IsTargetValid())
            return;

        // Spawns at the gun locator, or one unit above the entity root when no locator was found.
        Vector3 pos = 
            null == gunLocator 
            ? (this.Entity.GO.transform.position + Vector3.up)
            : gunLocator.transform.position;

        // The projectile belongs to the neutral team and aims one unit above the target's
        // position, receiving the target, this entity and AttackPower.
        var entity = EntityFactory.CreateEntity("Projectile", EntityType.Projectile, TeamID.Neutral, pos, Quaternion.identity);

        EntityProjectileFactory.SetExtraParams(entity, pos,
            this.Entity.Get<TargetComponent>().Target.Position + Vector3.up,
            this.Entity.Get<TargetComponent>().Target,
            this.Entity,
            AttackPower);

        Context.Me.EventManager.SendEvent(EventId.EntityPerformedAttack, this.Entity);
    }

    private void DoMeleeDamage()
    {
        DoMeleeDamage(AttackPower);
    }

    private void DoMeleeDamage(float attackPower)
    {
        // Damage lands on whatever is Target at animation time, after its validity is checked
        // again.
        if (this.Entity.Get<TargetComponent>().IsTargetValid())
        {
            this.Entity.Get<TargetComponent>().Target.Get<HealthComponent>().TakeDamage(attackPower, this.Entity);
            Context.Me.EventManager.SendEvent(EventId.EntityPerformedAttack, this.Entity);
            Context.Me.EventManager.SendEvent(EventId.PlaySFX, this.Entity.AudioSource, "MeleeSword");
            var target = this.Entity.Get<TargetComponent>().Target;
            if(EntityUtils.IsValid(target) && EntityUtils.IsCharacter(target))
            {
                // The blood effect faces from the target toward the attacker and plays only on
                // characters.
                Utils.PlayVFX("vfxBloodSplatter", target.Position + Vector3.up, Quaternion.LookRotation((this.Entity.Position - target.Position).normalized));
            }
        }
    }

    public bool IsInWeaponRange(Vector3 targetPos)
    {
        return (this.Entity.Position - targetPos).sqrMagnitude <= WeaponRangeSquared;
    }
}
