/*
 * Condition task that forwards the blackboard's entity to
 * AIGenericConsiderations.IsAtResourceStorageSite and returns that answer unchanged.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	
	[Category("Custom/Conditions")]
	public class IsAtResourceStorageSite : ConditionTask
	{
		protected override bool OnCheck() {
			return AIGenericConsiderations.IsAtResourceStorageSite(this.blackboard.GetEntity());
		}
	}
}
