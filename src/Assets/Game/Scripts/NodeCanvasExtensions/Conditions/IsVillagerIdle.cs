/*
 * Condition task that returns EntityUtils.IsVillagerIdle for the entity taken from the blackboard.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;

	[Category("Custom/Conditions")]
	public class IsVillagerIdle : ConditionTask
	{
		protected override bool OnCheck()
		{
			return EntityUtils.IsVillagerIdle(this.blackboard.GetEntity());
		}
	}
}
