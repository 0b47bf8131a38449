/*
 * Spawns an effect at the graph's entity when the In flow fires. If the VFX id is non-empty, it
 * passes the id and the blackboard entity's current position to Utils.PlayVFX.
 */
using FlowCanvas;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

namespace FlowCanvas.Nodes
{
    [Name("Play VFX on Entity")]
    [Category("Custom/Actions")]
    [Description("Plays VFX on Entity")]
    public class PlayVFXOnEntity : FlowControlNode
    {
        ValueInput<string> vfxId;

        protected override void RegisterPorts()
        {
            vfxId = AddValueInput<string>("VFX Id");
            AddFlowInput("In", PlayVFX);
        }

        private void PlayVFX(Flow f)
        {
            // The position is read at the moment the flow arrives. An empty id skips the effect,
            // and the flow ends here.
            if (vfxId != null && !string.IsNullOrEmpty(vfxId.value))
            {
                Entity entity = graphBlackboard.GetEntity();
                Utils.PlayVFX(vfxId.value, entity.Position);
            }
        }
    }
}
