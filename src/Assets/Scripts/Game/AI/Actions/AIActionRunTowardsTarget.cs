/*
 * Moves an entity whose valid target is out of range to a point on the line toward that target,
 * just inside weapon range, in a single Perform.
 */
using UnityEngine;

public class AIActionRunTowardsTarget : AIActionBase
{
    public AIActionRunTowardsTarget()
    {

    }

    public override void Initialize()
    {
        base.Initialize();
        // Sets a one-second cooldownTime on the base action.
        cooldownTime = 1f;
    }

    public override void Evaluate(out float rank, out float weight)
    {
        rank = 0f;
        weight = 1f;
        if (AIGenericConsiderations.HasValidTarget(Entity) &&
            AIGenericConsiderations.IsMoving(Entity) == false &&
            AIGenericConsiderations.IsTargetInWeaponRange(Entity) == false)
        {
            rank = 0.6f;
        }
    }

    public override void Perform(float dt)
    {
        base.Perform(dt);

        if (Entity.Get<TargetComponent>().IsTargetValid() == false)
        {
            IsDone = true;
            return;
        }

        Vector3 dirToTarget = Entity.Get<TargetComponent>().Target.Position - Entity.Position;
        // The extra 0.2 puts the stop point slightly inside range. Example: a target 10 away with
        // range 3 gives 10.2 - 3 = 7.2, so the entity stops 2.8 from the target.
        float dist = dirToTarget.magnitude + 0.2f;
        float distToSearch = dist - Entity.Get<WeaponComponent>().WeaponRange;

        Vector3 targetPos = Entity.Position + dirToTarget.normalized * distToSearch;

        Entity.Get<MoveComponent>().StartMovingTo(targetPos);
        IsDone = true;
    }
}
