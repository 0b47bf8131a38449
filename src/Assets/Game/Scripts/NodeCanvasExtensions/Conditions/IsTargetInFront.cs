/*
 * Condition task that is true only when the blackboard's entity is valid and EntityUtils finds it
 * a valid target that is within weapon range and in front of it; the checks short-circuit in that
 * order.
 */
namespace ParadoxNotion.Services.Conditions
{
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	
	[Category("Custom/Conditions")]
	public class IsTargetInFront : ConditionTask
	{
		protected override bool OnCheck()
		{
			var entity = blackboard.GetEntity();
			if (!EntityUtils.IsValid(entity)) 
			{
				return false;
			}
			
			Entity target = null;
			if (EntityUtils.GetValidTarget(entity, out target) && EntityUtils.IsTargetInWeaponRange(entity, target) && EntityUtils.IsTargetInFront(entity, target.Position))
			{
				return true;
			}
			
			return false;
		}
	}
}
