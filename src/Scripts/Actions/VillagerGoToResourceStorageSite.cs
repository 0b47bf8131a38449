/*
 * Sends the blackboard villager toward the storage site that VillagerFindResourceStorageSite
 * writes to its CharacterResourceComponent. An invalid villager fails the action; a null or dead
 * storage site succeeds without moving.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;


namespace ParadoxNotion.Services.Actions
{
    [Category("Custom/Actions")]
    public class VillagerGoToResourceStorageSite : ActionTask
	{
        public VillagerGoToResourceStorageSite() { }

        protected override void OnExecute()
		{
            Entity targetEntity = blackboard.GetEntity();
            if (!EntityUtils.IsValid(targetEntity))
            {
                EndAction(false);
                return;
            }

            Entity resourceStorageEntity = targetEntity.Get<CharacterResourceComponent>().ResourceStorageSiteEntity;
            if (resourceStorageEntity == null || !EntityUtils.IsValidAndAlive(resourceStorageEntity))
            {
                EndAction(true);
                return;
            }

            // Only the movement order is issued, so success reports the order, not arrival.
            EntityUtils.MoveTowardsEntity(targetEntity, resourceStorageEntity);

            EndAction(true);
        }
    }
}
