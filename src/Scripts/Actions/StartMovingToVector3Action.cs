/*
 * Passes the blackboard entity and the finalPos parameter (default zero) to
 * EntityUtils.SetDestination and succeeds at once, without checking the entity first.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ParadoxNotion.Services.Actions
{

    [Category("Custom/Actions")]
    public class StartMovingToVector3Action : ActionTask
    {
        public BBParameter<Vector3> finalPos = Vector3.zero;
        
        protected override void OnExecute()
        {
            Entity entity = blackboard.GetEntity();
            EntityUtils.SetDestination(entity, finalPos.value);
            EndAction(true);
        }
    }
}
