/*
 * Halts a moving entity as soon as its valid target is within weapon range, finishing in one
 * Perform.
 */
using UnityEngine;

public class AIActionStopMovingIfTargetFound : AIActionBase
{
    public AIActionStopMovingIfTargetFound()
    {

    }

    public override void Evaluate(out float rank, out float weight)
    {
        rank = 0f;
        weight = 1f;
        // Both checks are needed: a stationary entity, or one whose target is out of range, keeps
        // rank 0.
        if (AIGenericConsiderations.IsMoving(Entity) && AIGenericConsiderations.IsTargetInWeaponRange(Entity))
        {
            rank = 0.5f;
        }
    }

    public override void Perform(float dt)
    {
        base.Perform(dt);

        Entity.Get<MoveComponent>().StopMoving();
        IsDone = true;
    }
}
