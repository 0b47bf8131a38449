/*
 * Chooses where a villager should drop off what it gathers: using the gathering site and resource
 * type from the blackboard entity's CharacterResourceComponent, it scans that entity's team and
 * records on the component the entity that can hold that type and lies nearest the site. Only an
 * invalid blackboard entity fails the action; the other early exits succeed.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;


namespace ParadoxNotion.Services.Actions
{
    [Category("Custom/Actions")]
    public class VillagerFindResourceStorageSite : ActionTask
	{
        public VillagerFindResourceStorageSite() { }

        protected override void OnExecute()
		{
            Entity targetEntity = blackboard.GetEntity();
            if (!EntityUtils.IsValid(targetEntity))
            {
                EndAction(false);
                return;
            }

            Entity closestSite = null;
            float closestDistance = Mathf.Infinity;

            ResourceType resourceType = ResourceType.Nothing;
            Entity resourceSite = null;

            if (targetEntity.Has<CharacterResourceComponent>())
			{
                resourceType = targetEntity.Get<CharacterResourceComponent>().ResourceType;
                resourceSite = targetEntity.Get<CharacterResourceComponent>().ResourceSiteEntity;
            }

            if (!EntityUtils.IsValidAndAlive(resourceSite))
            {
                EndAction(true);
                return;
            }

            EntityTeam team = Context.Me.TeamManager.GetTeam(targetEntity.TeamId);
            if (team.EntityList != null)
            {
                for (int i = 0; i < team.EntityList.Count; i++)
                {
                    Entity potentialResourceStorage = team.EntityList[i];
                    if (!EntityUtils.CanStoreResourceOfType(potentialResourceStorage, resourceType))
                    {
                        continue;
                    }

                    // Distance is measured from the gathering site, not from the villager, and is
                    // kept squared because only the ordering matters. The strict less-than keeps
                    // the earlier of two equal entries; for example, squared distances 25 then 9
                    // pick the second.
                    float distance = (potentialResourceStorage.Position - resourceSite.Position).sqrMagnitude;

                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        closestSite = potentialResourceStorage;
                    }
                }

                // If no team entity qualifies, any storage site set earlier is left in place.
                if (closestSite != null)
                {
                    targetEntity.Get<CharacterResourceComponent>().SetResourceStorageSiteEntity(closestSite);
                }
            }

            EndAction(true);
        }
    }
}
