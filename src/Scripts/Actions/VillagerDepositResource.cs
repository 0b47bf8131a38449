/*
 * Two-step timed action for dropping off a villager's carried resource. A 1.2 s PutDownItem step
 * is announced by a state-changed event. It is followed by a DepositItem step that calls
 * DepositResource and sends ResourceDeposited, held for 1 s before success. OnUpdate counts down
 * and advances one enum value at a time, failing if the entity becomes invalid.
 */
using System;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ParadoxNotion.Services.Actions
{

    [Category("Custom/Actions")]
    public class VillagerDepositResource : ActionTask
    {
        private enum ResourceCollectionState
        {
            PutDownItem = 0,
            DepositItem,
            LastState,
        }

        ResourceCollectionState state;
        float actionTimer;

        protected override void OnExecute()
        {
            Entity entity = blackboard.GetEntity();
            if (!EntityUtils.IsValid(entity))
            {
                // No return follows, but SwitchState repeats the validity check and returns, so no
                // state is entered for an invalid entity.
                EndAction(false);
            }
            SwitchState(ResourceCollectionState.PutDownItem);            
        }

        private void SwitchState(ResourceCollectionState state)
        {
            Entity entity = blackboard.GetEntity();
            if (!EntityUtils.IsValid(entity))
            {
                return;
            }

            this.state = state;
            string actionName = null;
            switch (state)
            {
                case ResourceCollectionState.PutDownItem:
                    actionTimer = 1.2f;
                    actionName = "PutDownItem";
                    break;
                // DepositItem sets no action name, so no state-changed event is sent for it. The
                // deposit happens on entry, and the 1 s timer only delays success.
                case ResourceCollectionState.DepositItem:
                    actionTimer = 1f;
                    if (entity.Has<CharacterResourceComponent>())
                    {
                        CharacterResourceComponent resourceComp = entity.Get<CharacterResourceComponent>();
                        resourceComp.DepositResource();
                        Context.Me.EventManager.SendEvent(EventId.ResourceDeposited, entity);
                    }
                    break;
                case ResourceCollectionState.LastState:
                    break;
            }
            if (!String.IsNullOrEmpty(actionName))
            {
                Context.Me.EventManager.SendEvent(EventId.ResourceCollectionStateChanged, entity, actionName);
            }
        }

        protected override void OnUpdate()
        {
            if (!EntityUtils.IsValid(blackboard.GetEntity()))
            {
                EndAction(false);
                return;
            }
            actionTimer -= Time.deltaTime;
            // Leftover negative time is dropped because SwitchState overwrites the timer.
            // LastState keeps the old value and ends the action in the same update.
            if (actionTimer <= 0f && state != ResourceCollectionState.LastState)
            {
                SwitchState(state + 1);
            }
            if (state == ResourceCollectionState.LastState)
            {
                EndAction(true);
            }
        }
    }
}
