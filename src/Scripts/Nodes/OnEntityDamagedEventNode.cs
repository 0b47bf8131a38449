/*
 * Subscribes to the global EntityDamaged event while its graph runs. Whenever the damaged entity
 * is this graph's blackboard entity, it fires its single output with a new Flow built from 1f.
 * Registering in OnGraphStarted and unregistering in OnGraphStoped must stay paired so the
 * observer is removed when the graph stops.
 */
using FlowCanvas;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

namespace FlowCanvas.Nodes
{
    [Name("On Entity Damaged Event")]
    [Category("Custom/Events")]
    [Description("Called when specified game event is received")]
    public class OnEntityDamagedEventNode : EventNode
    {
        FlowOutput enter;

        protected override void RegisterPorts()
        {
            enter = AddFlowOutput("On Entity Damaged");
        }

        public override void OnGraphStarted()
        {
            Context.Me.EventManager.RegisterObserver(EventId.EntityDamaged, OnEvent);
        }
        
        public override void OnGraphStoped()
        {
            Context.Me.EventManager.UnregisterObserver(EventId.EntityDamaged, OnEvent);
        }

        private void OnEvent(EventId eventId, GameEvent args)
        {
            Entity me = graphBlackboard.GetEntity();
            // Events with any other id are dropped here.
            if(eventId != EventId.EntityDamaged)
            {
                return;
            }
            // Damage to any entity other than the blackboard entity is ignored.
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
