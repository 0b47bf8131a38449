/*
 * Condition task that is true only for a non-null blackboard entity that has a CapturableComponent
 * whose IsCaptured flag is set; otherwise false.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;

	[Category("Custom/Conditions")]
	public class IsCaptured : ConditionTask
	{
		protected override bool OnCheck()
		{
			var entity = this.blackboard.GetEntity();
			if (entity != null)
			{
				return entity.Has<CapturableComponent>() && entity.Get<CapturableComponent>().IsCaptured;
			}
			return false;
		}
	}
}
