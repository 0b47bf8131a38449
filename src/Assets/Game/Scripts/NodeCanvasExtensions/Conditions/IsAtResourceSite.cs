/*
 * Condition task that forwards the blackboard's entity to AIGenericConsiderations.IsAtResourceSite
 * and returns its answer.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	
	[Category("Custom/Conditions")]
	public class IsAtResourceSite : ConditionTask
	{
		protected override bool OnCheck() {
			return AIGenericConsiderations.IsAtResourceSite(this.blackboard.GetEntity());
		}
	}
}
