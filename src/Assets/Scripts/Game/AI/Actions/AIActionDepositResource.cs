/*
 * Drops the carried resource at the storage site in two timed states. PutDownItem plays its
 * animation for 1.2 seconds, then DepositItem calls DepositResource and announces
 * ResourceDeposited. After another second, LastState ends the action. Perform moves one enum value
 * forward whenever actionTimer is at or below zero.
 */
using UnityEngine;

public class AIActionDepositResource : AIActionBase
{
    private enum ResourceCollectionState
    {
        PutDownItem,
        DepositItem,
        LastState
    }

    private ResourceCollectionState state;

    public AIActionDepositResource()
    {

    }

    public override void Initialize()
    {
        base.Initialize();
        actionTime = 1f;
    }

    /// <summary>
    /// Mirrors the collect action's check but requires a live storage site, arrival there and a
    /// resource in hand; ranks 0.6.
    /// </summary>
    public override void Evaluate(out float rank, out float weight)
    {
        rank = 0f;
        weight = 1f;
        if (AIGenericConsiderations.IsMoving(Entity) == false &&
            AIGenericConsiderations.HasResourceStorageSite(Entity) &&
            AIGenericConsiderations.IsAtResourceStorageSite(Entity) &&
            Entity.Get<CharacterResourceComponent>().HasResourceInHand() &&
            EntityUtils.IsVillagerIdle(Entity) == false)
        {
            rank = 0.6f;
        }
    }

    public override void StartAction()
    {
        base.StartAction();
        SwitchState(ResourceCollectionState.PutDownItem);
    }

    private void SwitchState(ResourceCollectionState state)
    {
        this.state = state;
        string stateString = null;
        switch (state)
        {
            case ResourceCollectionState.PutDownItem:
                actionTimer = 1.2f;
                stateString = "PutDownItem";
                break;
            // Sends no state name, unlike PutDownItem; the deposit itself happens the moment this
            // state is entered, not when its timer runs out.
            case ResourceCollectionState.DepositItem:
                actionTimer = 1.0f;
                if (Entity.Has<CharacterResourceComponent>())
                {
                    CharacterResourceComponent characterResource = Entity.Get<CharacterResourceComponent>();

                    characterResource.DepositResource();
                    Context.Me.EventManager.SendEvent(EventId.ResourceDeposited, Entity);
                }
                break;
            case ResourceCollectionState.LastState:
                IsDone = true;
                break;
        }

        if (string.IsNullOrEmpty(stateString) == false)
        {
            Context.Me.EventManager.SendEvent(EventId.ResourceCollectionStateChanged, Entity, stateString);
        }
    }

    public override void Perform(float dt)
    {
        if (actionTimer <= 0f && state != ResourceCollectionState.LastState)
        {
            SwitchState(state + 1);
        }
    }
}
