/*
 * Orders the blackboard entity to move toward its automatic target, or toward its manual target
 * when isManualTarget is set, and ends in the same call. It succeeds once the order is issued or
 * skipped, and fails if the entity or the chosen target is invalid.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ParadoxNotion.Services.Actions
{
    [Category("Custom/Actions")]
    public class RunTowardsTargetAction : ActionTask
    {
        public bool isManualTarget = false;

        protected override void OnExecute()
        {
            Entity entity = blackboard.GetEntity();
            if (!EntityUtils.IsValid(entity))
            {
                EndAction(false);
                return;
            }
            if (isManualTarget && !entity.Get<TargetComponent>().IsManualTargetValid())
            {
                EndAction(false);
                return;
            }
            else if (!isManualTarget && !entity.Get<TargetComponent>().IsTargetValid())
            {
                EndAction(false);
                return;
            }
            Vector3 loc = !isManualTarget ? entity.Get<TargetComponent>().Target.Position : entity.Get<TargetComponent>().ManualTarget.Position;
            MoveComponent mc = entity.Get<MoveComponent>();
            // A new move order is issued only when the target position differs from the current
            // destination beyond the 0.001 tolerance, so repeated runs don't restart movement
            // toward an unchanged spot.
            if (!Utils.IsEqual(loc, mc.Destination, 0.001f))
            {
                mc.StartMovingTo(loc);
            }
            EndAction(true);
        }
    }
}
