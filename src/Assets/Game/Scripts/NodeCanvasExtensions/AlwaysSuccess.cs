/*
 * Behaviour tree decorator that runs its single child and reports Success whatever the child
 * returned, or Resting when nothing is connected.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;

namespace NodeCanvas.BehaviourTrees
{
	[Name("Always Success")]
	[Category("Decorators")]
	[Description("Returns Success always.")]
	[Icon("Shield")]
	public class AlwaysSuccess : BTDecorator
	{	
		protected override Status OnExecute(Component agent, IBlackboard blackboard)
		{
			if (decoratedConnection == null){
				return Status.Resting;
			}

			// The child's result is still kept in status.
			status = decoratedConnection.Execute(agent, blackboard);
			
			return Status.Success;
		}
	}
}
