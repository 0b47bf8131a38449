/*
 * Sends the blackboard villager toward the gathering site recorded on its
 * CharacterResourceComponent. An invalid villager fails the action, while a null or dead site ends
 * it successfully without moving.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;


namespace ParadoxNotion.Services.Actions
{
    [Category("Custom/Actions")]
    public class VillagerGoToResourceSite : ActionTask
	{
        public VillagerGoToResourceSite() { }

        protected override void OnExecute()
		{
            Entity targetEntity = blackboard.GetEntity();
            if (!EntityUtils.IsValid(targetEntity))
            {
                EndAction(false);
                return;
            }

            Entity resourceEntity = targetEntity.Get<CharacterResourceComponent>().ResourceSiteEntity;
            if (resourceEntity == null || !EntityUtils.IsValidAndAlive(resourceEntity))
            {
                EndAction(true);
                return;
            }

            // The move is only issued here; the action ends at once and does not wait for arrival.
            EntityUtils.MoveTowardsEntity(targetEntity, resourceEntity);

            EndAction(true);
        }
    }
}
