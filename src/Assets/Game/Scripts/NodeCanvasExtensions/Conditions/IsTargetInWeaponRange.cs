/*
 * Condition task returning AIGenericConsiderations.IsTargetInWeaponRange for the blackboard's
 * entity, with no checks of its own.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	
	[Category("Custom/Conditions")]
	public class IsTargetInWeaponRange : ConditionTask
	{
		protected override bool OnCheck()
		{
			return AIGenericConsiderations.IsTargetInWeaponRange(this.blackboard.GetEntity());
		}
	}
}
