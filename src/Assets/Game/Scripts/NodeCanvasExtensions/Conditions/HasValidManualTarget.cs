/*
 * Condition task returning AIGenericConsiderations.HasValidManualTarget for the entity obtained
 * from the blackboard, with no extra checks.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	
	[Category("Custom/Conditions")]
	public class HasValidManualTarget : ConditionTask
	{
		protected override bool OnCheck()
		{
			return AIGenericConsiderations.HasValidManualTarget(this.blackboard.GetEntity());
		}
	}
}
