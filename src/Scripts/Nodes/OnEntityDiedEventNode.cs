/*
 * Listens for EntityDied between graph start and stop, and fires its one flow output with a new
 * Flow built from 1f when the entity that died is this graph's blackboard entity. The observer is
 * registered in OnGraphStarted and removed in OnGraphStoped, so those two overrides must stay
 * symmetric.
 */
using FlowCanvas;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

namespace FlowCanvas.Nodes
{
    [Name("On Entity Died Event")]
    [Category("Custom/Events")]
    [Description("Called when specified game event is received")]
    public class OnEntityDiedEventNode : EventNode
    {
        FlowOutput enter;

        protected override void RegisterPorts()
        {
            enter = AddFlowOutput("On Entity Died");
        }

        public override void OnGraphStarted()
        {
            Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);
        }
        
        public override void OnGraphStoped()
        {
            Context.Me.EventManager.UnregisterObserver(EventId.EntityDied, OnEvent);
        }

        private void OnEvent(EventId eventId, GameEvent args)
        {
            Entity me = graphBlackboard.GetEntity();
            // Ids other than EntityDied return without doing anything.
            if(eventId != EventId.EntityDied)
            {
                return;
            }
            // Deaths of other entities and events without an entity are ignored.
            if (args.Entity != null && args.Entity == me)
            {
                OnEventReceived();
            }
        }

        private void OnEventReceived()
        {
            enter.Call(new Flow(1f));
        }
    }
}
