/*
 * Condition task that is true when AIGenericConsiderations.HasResourceInHand reports so for the
 * blackboard's entity.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	
	[Category("Custom/Conditions")]
	public class HasResourceInHand : ConditionTask
	{
		protected override bool OnCheck()
		{
			return AIGenericConsiderations.HasResourceInHand(this.blackboard.GetEntity());
		}
	}
}
