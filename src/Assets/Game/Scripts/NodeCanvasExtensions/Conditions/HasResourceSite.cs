/*
 * Condition task passing the blackboard's entity to AIGenericConsiderations.HasResourceSite and
 * returning its answer unchanged.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	
	[Category("Custom/Conditions")]
	public class HasResourceSite : ConditionTask
	{
		protected override bool OnCheck()
		{
			return AIGenericConsiderations.HasResourceSite(this.blackboard.GetEntity());
		}
	}
}
