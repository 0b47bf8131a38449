/*
 * Timed state machine for a villager gathering a resource. The villager turns toward the site,
 * announces the start, perform and finish steps, moves resource from the site's
 * BuildingResourceComponent into its CharacterResourceComponent, and then succeeds. OnExecute
 * enters the first state. Each OnUpdate counts the timer down and, when it reaches zero, advances
 * one enum value through SwitchState, which sets the next duration and sends the step's events.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ParadoxNotion.Services.Actions
{
    [Category("Custom/Actions")]
    public class VillagerCollectResource : ActionTask
    {
        /// <summary>
        /// Values run consecutively from zero and OnUpdate advances with state + 1, so the
        /// declaration order is the sequence order and LastState must stay last.
        /// </summary>
        private enum ResourceCollectionState
        {
            Initialize = 0,
            RotateTowardsResource,
            StartCollecting,
            PerformAction,
            FinishCollecting,
            CarryItem,
            LastState,
        }

        ResourceCollectionState state;
        /// <summary>
        /// Seconds left in the current state. SwitchState sets it and OnUpdate decreases it.
        /// </summary>
        float actionTimer;

        protected override void OnExecute()
        {
            SwitchState(ResourceCollectionState.Initialize);
        }

        protected override void OnUpdate()
        {
            Entity entity = blackboard.GetEntity();
            if (!EntityUtils.IsValid(entity))
            {
                EndAction(false);
                return;
            }

            float dt = Time.deltaTime;

            // Turning happens only in RotateTowardsResource, at up to 180 degrees per second. It
            // stops once the site is within the 0.98 facing threshold or closer than 0.5.
            if (state == ResourceCollectionState.RotateTowardsResource)
            {
                Entity resourceSite = entity.Get<CharacterResourceComponent>().ResourceSiteEntity;
                if (EntityUtils.IsValidAndAlive(resourceSite))
                {
                    if (!EntityUtils.IsPositionInFront(entity, resourceSite.Position, 0.98f))
                    {
                        if (!EntityUtils.IsPositionTooClose(entity, resourceSite.Position, 0.5f))
                        {
                            Vector3 posDiff = (resourceSite.Position - entity.Position).normalized;
                            posDiff.y = 0;
                            Quaternion look = Quaternion.LookRotation(posDiff, Vector3.up);
                            entity.GO.transform.rotation = Quaternion.RotateTowards(entity.GO.transform.rotation, look, 180f * dt);
                        }
                    }
                }
            }

            // The durations are 0.2, 0.2, 0.4, 1.2, 1.2 and 1.0 s, about 4.2 s before LastState.
            // Leftover negative time is dropped because SwitchState overwrites the timer.
            actionTimer -= dt;
            if (actionTimer <= 0f && state != ResourceCollectionState.LastState)
            {
                SwitchState(state + 1);
            }
            // This is checked after the switch, so the action ends in the same update that enters
            // LastState.
            if (state == ResourceCollectionState.LastState)
            {
                EndAction(true);
            }
        }

        /// <summary>
        /// Type and subtype are recomputed and sent on every switch, including Initialize and
        /// LastState. Because the subtype is random for wood and stone, it can change between steps
        /// of one run.
        /// </summary>
        private void SwitchState(ResourceCollectionState state)
        {
            Entity entity = blackboard.GetEntity();
            if (!EntityUtils.IsValid(entity))
            {
                return;
            }

            this.state = state;
            string actionName = null;

            int actionType = GetActionType(entity);
            int actionSubType = GetActionSubType(entity);
            switch (state)
            {
                case ResourceCollectionState.Initialize:
                    actionTimer = 0.2f;
                    break;
                case ResourceCollectionState.RotateTowardsResource:
                    actionTimer = 0.2f;
                    break;
                case ResourceCollectionState.StartCollecting:
                    actionTimer = 0.4f;
                    actionName = "StartAction";                    
                    Context.Me.EventManager.SendEvent(EventId.ResourceCollectionStarted, entity);
                    break;
                case ResourceCollectionState.PerformAction:
                    actionTimer = 1.2f;
                    actionName = "PerformAction";
                    break;
                case ResourceCollectionState.FinishCollecting:
                    actionTimer = 1.2f;
                    actionName = "FinishAction";
                    break;
                case ResourceCollectionState.CarryItem:
                   
                    Context.Me.EventManager.SendEvent(EventId.ResourceCollectionAboutToCarryItem, entity);
                    actionTimer = 1f;

                    if (entity.Has<CharacterResourceComponent>())
                    {
                        CharacterResourceComponent resourceComp = entity.Get<CharacterResourceComponent>();
                       
                        if (EntityUtils.IsValidAndAlive(resourceComp.ResourceSiteEntity))
                        {
                            if (resourceComp.ResourceSiteEntity.Has<BuildingResourceComponent>())
                            {
                                // The value returned by CollectResource becomes the carried
                                // amount. If the villager lacks the component, or the site is dead
                                // or has no BuildingResourceComponent, nothing is collected, but
                                // the 1 s carry step still plays.
                                resourceComp.SetResourceAmount(resourceComp.ResourceSiteEntity.Get<BuildingResourceComponent>().CollectResource());
                            }
                        }
                    }

                    actionName = "CarryItem";
                    break;
                case ResourceCollectionState.LastState:
                    break;
            }

            Context.Me.EventManager.SendEvent(EventId.ResourceCollectionActionTypeSet, entity, actionType);
            Context.Me.EventManager.SendEvent(EventId.ResourceCollectionActionSubTypeSet, entity, actionSubType);
            // Initialize, RotateTowardsResource and LastState have no name, so those states send
            // only the two type events.
            if (!String.IsNullOrEmpty(actionName))
            {
                Context.Me.EventManager.SendEvent(EventId.ResourceCollectionStateChanged, entity, actionName);
            }
        }

        /// <summary>
        /// Food maps to 10. Every other type, or a missing component, maps to 0.
        /// </summary>
        private int GetActionType(Entity entity)
        {
            if (entity.Has<CharacterResourceComponent>())
            {
                CharacterResourceComponent comp = entity.Get<CharacterResourceComponent>();
                ResourceType type = comp.ResourceType;
                switch (type)
                {
                    case ResourceType.Food:
                        return 10;
                }
            }
            return 0;
        }

        private int GetActionSubType(Entity entity)
        {
            if (entity.Has<CharacterResourceComponent>())
            {
                CharacterResourceComponent comp = entity.Get<CharacterResourceComponent>();
                ResourceType type = comp.ResourceType;
                
                switch (type)
                {
                    case ResourceType.Wood:
                        // Random.value 0.3 gives 1 for Wood and 2 for Stone, while 0.7 gives 0 for
                        // Wood and 1 for Stone.
                        return UnityEngine.Random.value > 0.5f ? 0 : 1;
                    case ResourceType.Stone:
                        return UnityEngine.Random.value <= 0.5f ? 2 : 1;
                }
            }

            return 0;
        }
    }
}
