/*
 * Drives the archer turret's attack animation. It makes sure the turret object carries an
 * AnimationEventObject, and when its own entity sends EntityWeaponReadyToFire it fires the
 * Animator's Attack trigger.
 */
using UnityEngine;

public class TurretArcherComponent : EntityComponentBase
{
    public override void RegisterEvents()
    {
        base.RegisterEvents();
        ObserveEvent(EventId.EntityWeaponReadyToFire);
    }

    public override void Initialize()
    {
        base.Initialize();

        // Relies on TurretComponent having already found TurretGO; without it nothing is added.
        if (this.Entity.Has<TurretComponent>() && this.Entity.Get<TurretComponent>().TurretGO != null)
        {
            var tc = this.Entity.Get<TurretComponent>();
            if (tc.TurretGO.GetComponent<AnimationEventObject>() == null)
            {
                tc.TurretGO.AddComponent<AnimationEventObject>();
            }
        }
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        base.OnEvent(eventId, args);

        switch (eventId)
        {
            case EventId.EntityWeaponReadyToFire:
                {
                    if (args.Entity != null && args.Entity == this.Entity)
                    {
                        if (this.Entity.Has<TurretComponent>() && this.Entity.Get<TurretComponent>().TurretGO != null)
                        {
                            // Needs an Animator on the turret object; the trigger fires once per
                            // ready-to-fire event.
                            this.Entity.Get<TurretComponent>().TurretGO.GetComponent<Animator>().SetTrigger("Attack");
                        }
                    }
                }
                break;
        }
    }
}
