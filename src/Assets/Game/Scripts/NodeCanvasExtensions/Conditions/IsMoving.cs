/*
 * Condition task returning AIGenericConsiderations.IsMoving for the entity taken from the
 * blackboard, adding no checks of its own.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	
	[Category("Custom/Conditions")]
	public class IsMoving : ConditionTask
	{
		protected override bool OnCheck() {
			return AIGenericConsiderations.IsMoving(this.blackboard.GetEntity());
		}
	}
}
