/*
 * Turns the blackboard entity horizontally toward its target, at up to 720 degrees per second, and
 * succeeds once the target is in front. The same check-and-turn step runs on start and on every
 * update. It fails if the entity is invalid, has no valid target, or the target is out of weapon
 * range.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ParadoxNotion.Services.Actions
{

    [Category("Custom/Actions")]
	public class RotateTowardsTargetAction : ActionTask
    {
		protected override void OnExecute(){
            Rotate();
        }

        protected override void OnUpdate(){
            Rotate();
        }

        private void Rotate()
        {
            Entity entity = blackboard.GetEntity();
            if (!EntityUtils.IsValid(entity))
            {
                EndAction(false);
                return;
            }
            Entity target = null;
            if (EntityUtils.GetValidTarget(entity, out target))
            {
                if (!EntityUtils.IsTargetInWeaponRange(entity, target))
                {
                    EndAction(false);
                    return;
                }
            }
            else
            {
                EndAction(false);
                return;
            }

            // This validity test goes through the entity itself, separate from the target that
            // GetValidTarget returned, and either check can end the action.
            if (!EntityUtils.IsTargetValid(entity))
            {
                EndAction(false);
                return;
            }

            if (EntityUtils.IsTargetInFront(entity, target.Position))
            {
                EndAction(true);
                return;
            }

            Vector3 posDiff = (target.Position - entity.Position).normalized;
            // Zeroing y keeps the turn on the horizontal plane, so pitch never changes.
            posDiff.y = 0;
            Quaternion look = Quaternion.LookRotation(posDiff, Vector3.up);
            // For example, a 0.02 s frame allows a step of at most 14.4 degrees.
            entity.GO.transform.rotation = Quaternion.RotateTowards(entity.GO.transform.rotation, look, 720f * Time.deltaTime);
            // Checking again after the turn lets the action succeed in the same frame that the
            // rotation lines up.
            if (EntityUtils.IsTargetInFront(entity, target.Position))
            {
                EndAction(true);
                return;
            }
        }
    }
}
