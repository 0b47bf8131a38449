/*
 * Condition task that is true when the blackboard's entity is non-null and is the entity currently
 * held by the context's SelectionManager.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;

	[Category("Custom/Conditions")]
	public class IsSelected : ConditionTask
	{
		protected override bool OnCheck()
		{
			var entity = this.blackboard.GetEntity();
			return entity != null && entity == Context.Me.SelectionManager.SelectedEntity;
		}
	}
}
