/*
 * Condition task that asks AIGenericConsiderations.HasResourceStorageSite about the blackboard's
 * entity and returns that result directly.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	
	[Category("Custom/Conditions")]
	public class HasResourceStorageSite : ConditionTask
	{
		protected override bool OnCheck()
		{
			return AIGenericConsiderations.HasResourceStorageSite(this.blackboard.GetEntity());
		}
	}
}
