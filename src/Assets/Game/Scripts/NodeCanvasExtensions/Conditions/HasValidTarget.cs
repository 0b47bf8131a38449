/*
 * Condition task returning AIGenericConsiderations.HasValidTarget for the blackboard's entity
 * without any checks of its own.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	
	[Category("Custom/Conditions")]
	public class HasValidTarget : ConditionTask
	{
		protected override bool OnCheck()
		{
			return AIGenericConsiderations.HasValidTarget(this.blackboard.GetEntity());
		}
	}
}
