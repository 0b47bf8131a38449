/*
 * Flies a projectile entity toward its Target, applies AttackPower to the target's health on
 * arrival, and then removes the projectile through its own HealthComponent. StartMovingTo sets a
 * time limit from the distance and Speed. DoUpdate steers toward a point one unit above the target
 * each frame and ends the flight when the time runs out or the projectile is within about 0.45
 * units (a squared distance of 0.2). If the target becomes invalid first, the projectile dies
 * without dealing damage.
 */
using UnityEngine;
using NodeCanvas.Framework;

public class ProjectileMoveComponent : EntityComponentBase
{
    private Vector3 fromPos;
    private Vector3 endPos;
    private float travelTime;


    public ProjectileMoveComponent()
    {
    }

    public float Speed { get; set; }

    public float TurnSpeed { get; set; }

    public bool IsMoving { get; private set; }

    public Entity Attacker { get; set; }
    public Entity Target { get; set; }
    public float AttackPower { get; set; }


    public override void Destroy()
    {
        IsMoving = false;
        Attacker = null;
        Target = null;
    }

    public override void DoUpdate (float dt)
    {
        if (!EntityUtils.IsValid (Target))
        {
            // target have disappeared while projectile was in transit
            Entity.Get<HealthComponent>().Die();
            return;
        }

        if (IsMoving)
        {
            travelTime -= dt;
            var arrivedToDestination = travelTime <= 0;

            var distanceToDest = Target.Position - Entity.Position;
            var arrivedToTarget = distanceToDest.sqrMagnitude <= 0.2f;

            if (arrivedToDestination || arrivedToTarget)
            {
                IsMoving = false;

                if (EntityUtils.IsValid (Target))
                {
                    var pos = Target.Position + Vector3.up;
                    // The hit effect is oriented along the line from the launch point to the
                    // target.
                    Utils.PlayVFX ("vfxBloodSplatter", pos, Quaternion.LookRotation ((Target.Position - fromPos).normalized, Vector3.up));
                    Target.Get<HealthComponent>().TakeDamage (AttackPower, Attacker);
                }

                Entity.Get<HealthComponent>().Die();
            }
            else
            {
                // Steering follows the target as it moves, while the time limit was based on
                // endPos, so the flight can end by timeout before contact; damage is applied in
                // either case.
                Entity.GO.transform.LookAt (Target.Position + Vector3.up);
                Entity.GO.transform.Translate (Vector3.forward * Speed * dt);
            }
        }
    }

    public void StartMovingTo (Vector3 fromPos, Vector3 endPos)
    {
        this.fromPos = fromPos;
        this.endPos = endPos;
        IsMoving = true;

        var pos1 = Entity.Position;

        var dist = (endPos - pos1).magnitude;
        // For example, a distance of 10 at a Speed of 20 gives 0.5 seconds. With a Speed of 0, the
        // float division gives infinity, so only reaching the target ends the flight.
        this.travelTime = dist / Speed;
    }
}
