/*
 * Turns a stationary entity toward its valid, in-range target over several frames. It ends once
 * the target is in front, or once the target is lost or leaves range.
 */
using UnityEngine;

public class AIActionRotateTowardsTarget : AIActionBase
{
    public AIActionRotateTowardsTarget()
    {

    }

    public override void Evaluate(out float rank, out float weight)
    {
        rank = 0f;
        weight = 1f;
        if (AIGenericConsiderations.IsMoving(Entity) == false &&
            AIGenericConsiderations.HasValidTarget(Entity) &&
            AIGenericConsiderations.IsTargetInWeaponRange(Entity))
        {
            rank = 0.5f;
        }
    }

    public override void Perform(float dt)
    {
        base.Perform(dt);

        // Reset each frame so the action keeps running until one of the exits below sets it.
        IsDone = false;
        Entity target = null;
        if (EntityUtils.GetValidTarget(Entity, out target) &&
            EntityUtils.IsTargetInWeaponRange(Entity, target))
        {
            if (EntityUtils.IsTargetInFront(Entity, target.Position))
            {
                IsDone = true;
                return;
            }

            Vector3 lookDirection = (target.Position - Entity.Position).normalized;
            // The height difference is removed so the entity turns only about the up axis.
            lookDirection.y = 0.0f;
            Quaternion lookRotation = Quaternion.LookRotation(lookDirection, Vector3.up);
            // Turns at 720 degrees per second, four times the gathering turn rate.
            Entity.GO.transform.rotation = Quaternion.RotateTowards(Entity.GO.transform.rotation, lookRotation, 720f * dt);
        }
        else
        {
            IsDone = true;
        }
    }
}
