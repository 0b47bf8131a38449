/*
 * Sends a ResourceRewardReceivedFromEntity event that carries the blackboard entity and the reward
 * cost id, then continues through the Rewarded output.
 */
using FlowCanvas;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

namespace FlowCanvas.Nodes
{
    [Name("Reward Resource Cost")]
    [Category("Custom/Actions")]
    [Description("Rewards resources based on given CMS cost Id")]
    [ContextDefinedInputs(typeof(string))]
    public class RewardResourceCostNode : FlowControlNode
    {
        ValueInput<string> rewardCost;
        FlowOutput outFlow;

        protected override void RegisterPorts()
        {
            rewardCost = AddValueInput<string>("RewardCostId");
            outFlow = AddFlowOutput("Rewarded");
            AddFlowInput("In", GiveReward);
        }

        private void GiveReward(Flow f)
        {
            if (rewardCost != null && !string.IsNullOrEmpty(rewardCost.value))
            {
                Context.Me.EventManager.SendEvent(EventId.ResourceRewardReceivedFromEntity, graphBlackboard.GetEntity(), rewardCost.value);
            }
            // Rewarded fires even when the id is empty and no event was sent, so downstream nodes
            // run whether or not a reward was requested.
            outFlow.Call(f);
        }
    }
}
