/*
 * Condition task that is false for a null blackboard entity and otherwise returns
 * EntityUtils.HasTeammateInDanger for it.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	
	[Category("Custom/Conditions")]
	public class HasTeammateInDanger : ConditionTask
	{
		protected override bool OnCheck()
		{
			var entity = this.blackboard.GetEntity();

			return entity != null && EntityUtils.HasTeammateInDanger(entity);
		}
	}
}
