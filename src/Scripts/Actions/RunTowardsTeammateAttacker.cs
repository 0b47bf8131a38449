/*
 * Looks for a teammate in danger. If that teammate's attacker is valid, it records the attacker on
 * the entity's TargetComponent and starts moving to the attacker's position. It finishes in one
 * call, failing if the entity is invalid or no valid attacker is found.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ParadoxNotion.Services.Actions
{
    [Category("Custom/Actions")]
    public class RunTowardsTeammateAttacker : ActionTask
    {    
        protected override void OnExecute()
        {
            Entity entity = blackboard.GetEntity();
            if (!EntityUtils.IsValid(entity))
            {
                EndAction(false);
                return;
            }
            Entity teammate;
            Entity attacker;
            if (EntityUtils.TryGetTeammateInDanger(entity, out teammate, out attacker) && EntityUtils.IsValid(attacker))
            {
                Vector3 loc = attacker.Position;
                entity.Get<TargetComponent>().SetAttacker(attacker);
                MoveComponent mc = entity.Get<MoveComponent>();
                // The move order is skipped when the attacker sits within 0.001 of the current
                // destination, so the existing movement isn't restarted.
                if (!Utils.IsEqual(loc, mc.Destination, 0.001f))
                {
                    mc.StartMovingTo(loc);
                }
            }
            else
            {
                EndAction(false);
                return;
            }
            
            EndAction(true);
        }
    }
}
