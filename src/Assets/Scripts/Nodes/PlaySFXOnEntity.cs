/*
 * Plays a sound on the graph's entity when the In flow fires. If the SFX id is non-empty, it sends
 * a PlaySFX event carrying the blackboard entity's audio source and the id.
 */
using FlowCanvas;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

namespace FlowCanvas.Nodes
{
    [Name("Play SFX on Entity")]
    [Category("Custom/Actions")]
    [Description("Plays SFX on Entity")]
    public class PlaySFXOnEntity : FlowControlNode
    {
        ValueInput<string> sfxId;

        protected override void RegisterPorts()
        {
            sfxId = AddValueInput<string>("SFX Id");
            AddFlowInput("In", PlaySFX);
        }

        private void PlaySFX(Flow f)
        {
            // With an empty id nothing is sent, and because no flow output is registered, the flow
            // stops here either way.
            if (sfxId != null && !string.IsNullOrEmpty(sfxId.value))
            {
                Entity entity = graphBlackboard.GetEntity();
                Context.Me.EventManager.SendEvent(EventId.PlaySFX, entity.AudioSource, sfxId.value);
            }
        }
    }
}
