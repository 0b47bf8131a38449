/*
 * Calls EntityUtils.StopMoving on the blackboard entity and succeeds in the same call, without any
 * validity check.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ParadoxNotion.Services.Actions
{

    [Category("Custom/Actions")]
    public class StopMovingAction : ActionTask
    {
        protected override void OnExecute()
        {
            Entity entity = blackboard.GetEntity();
            EntityUtils.StopMoving(entity);
            EndAction(true);
        }
    }
}
