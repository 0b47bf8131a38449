/*
 * Condition task that asks AIGenericConsiderations.IsMovingToManuallySetPosition about the
 * blackboard's entity and returns its answer.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	
	[Category("Custom/Conditions")]
	public class IsMovingToManuallySetPosition : ConditionTask
	{
		protected override bool OnCheck() {
			return AIGenericConsiderations.IsMovingToManuallySetPosition(this.blackboard.GetEntity());
		}
	}
}
