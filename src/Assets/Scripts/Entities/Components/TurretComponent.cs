/*
 * Turns the entity's rotating weapon part toward its target while the target is valid and inside
 * weapon range. It also finds the child named Turret for other components to use.
 */
using UnityEngine;

public class TurretComponent : EntityComponentBase
{
    public GameObject TurretGO { get; private set; }

    public override void Initialize()
    {
        TurretGO = Utils.FindGameObject(this.Entity.GO, "Turret");
    }

    public override void DoUpdate(float dt)
    {
        Entity target = null;

        if (EntityUtils.GetValidTarget(this.Entity, out target) && this.Entity.Get<WeaponComponent>().IsInWeaponRange(target.Position))
        {
            // Orient entity towards the target
            Vector3 directionToTarget = (target.Position - this.Entity.Position).normalized;
            Quaternion targetRotation = Quaternion.LookRotation(directionToTarget, Vector3.up);
            Vector3 euler = targetRotation.eulerAngles;
            // Zeroing pitch and roll keeps the turret level, so it turns only about the vertical
            // axis.
            euler.x = euler.z = 0;
            targetRotation = Quaternion.Euler(euler);

            var turret = EntityUtils.GetRotatingGOForWeapon(this.Entity);
            // Turns at most 180 degrees per second, e.g. 3.6 degrees in a 0.02 s frame.
            turret.transform.rotation = Quaternion.RotateTowards(turret.transform.rotation, targetRotation, 180f * dt);
        }
    }

    public override void Destroy()
    {
        TurretGO = null;
    }
}
