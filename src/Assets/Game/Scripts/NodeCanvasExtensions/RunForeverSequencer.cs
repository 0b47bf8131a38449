/*
 * Behaviour tree composite that runs its children in order, optionally shuffled on each reset,
 * ignoring success or failure and pausing only when a child is Running. lastRunningNodeIndex lets
 * the next tick resume at that child instead of restarting from the first.
 */
namespace NodeCanvas.BehaviourTrees
{
	using ParadoxNotion.Design;
	using System.Collections.Generic;
	using UnityEngine;
	using ParadoxNotion;
	using NodeCanvas.Framework;

	[Category("Composites")]
	[Description("Executes all child nodes in order or randomly regardless of their statuses and always returns Running or Success.")]
	[Icon("Sequencer")]
	[Color("11ff11")]
	public class RunForeverSequencer : BTComposite
	{
		public bool random = false;

		private int lastRunningNodeIndex;

		public override string name
		{
			get { return base.name.ToUpper(); }
		}

		protected override Status OnExecute(Component agent, IBlackboard blackboard)
		{
			for (var i = lastRunningNodeIndex; i < outConnections.Count; i++)
			{
				status = outConnections[i].Execute(agent, blackboard);
				if (status == Status.Running)
				{
					lastRunningNodeIndex = i;
					return Status.Running;
				}
			}

			// After a full pass the cursor rewinds, so the next tick starts again at the first
			// child.
			lastRunningNodeIndex = 0;
			return Status.Success;
		}

		protected override void OnReset()
		{
			lastRunningNodeIndex = 0;
			if (random)
			{
				outConnections = Shuffle(outConnections);
			}
		}

		private List<Connection> Shuffle(List<Connection> list)
		{
			// In-place shuffle: from the last index down, each position i is swapped with an index
			// j taken from Random.value scaled by i + 1; the same list object is returned.
			for (var i = list.Count - 1; i > 0; i--)
			{
				var j = (int)Mathf.Floor(Random.value * (i + 1));
				var c = list[i];
				list[i] = list[j];
				list[j] = c;

			}
			return list;
		}

		public override void OnChildDisconnected(int index)
		{
			if (index == 0){
				return;
			}
			if (index == lastRunningNodeIndex) {
				lastRunningNodeIndex--;
			}
		}

		public override void OnGraphStarted()
		{
			OnReset();
		}
	}
}
