/*
 * Runs a villager's gathering at its resource site as a timed sequence of states. Each state sets
 * a timer, and most also send an animation name and other events through the event manager.
 * StartAction enters Initialize, each Perform moves to the next enum value once actionTimer is at
 * or below zero, and LastState sets IsDone. The CarryItem step takes resource from the site's
 * BuildingResourceComponent and gives it to the villager's CharacterResourceComponent.
 */
using UnityEngine;

public class AIActionCollectResource : AIActionBase
{
    /// <summary>
    /// The order of the members is the behaviour: Perform moves to state + 1, so inserting or
    /// reordering members changes the sequence, and LastState must stay last.
    /// </summary>
    private enum ResourceCollectionState
    {
        Initialize,
        RotateTowardsResource,
        StartCollecting,
        PerformAction,
        FinishCollecting,
        CarryItem,
        LastState
    }

    private ResourceCollectionState state;

    public AIActionCollectResource()
    {

    }

    public override void Initialize()
    {
        base.Initialize();
        actionTime = 3f;
    }

    /// <summary>
    /// Ranks 0.6 only for a stationary, non-idle villager at a live site with nothing in hand. That
    /// is above the 0.5 used by the find and go-to actions when several qualify.
    /// </summary>
    public override void Evaluate(out float rank, out float weight)
    {
        rank = 0f;
        weight = 1f;
        if (AIGenericConsiderations.IsMoving(Entity) == false &&
            AIGenericConsiderations.HasResourceSite(Entity) &&
            AIGenericConsiderations.IsAtResourceSite(Entity) &&
            Entity.Get<CharacterResourceComponent>().HasResourceInHand() == false &&
            EntityUtils.IsVillagerIdle(Entity) == false)
        {
            rank = 0.6f;
        }
    }

    public override void StartAction()
    {
        base.StartAction();
        SwitchState(ResourceCollectionState.Initialize);
    }

    /// <summary>
    /// The timers per state are 0.2, 0.2, 0.4, 1.2, 1.2 and 1.0 seconds, about 4.2 seconds from
    /// Initialize to LastState when the rotation pause ends at once.
    /// </summary>
    private void SwitchState(ResourceCollectionState state)
    {
        this.state = state;
        string stateString = null;
		int actionType = GetActionType();
		int actionSubType = GetActionSubType();
        switch (state)
        {
            case ResourceCollectionState.Initialize:
                actionTimer = 0.2f;
                break;
            case ResourceCollectionState.RotateTowardsResource:
                actionTimer = 0.2f;
                // The timer stays paused until Perform finds the villager facing the site, too
                // close to it, or the site gone.
                IsActionTimerPaused = true;
                break;
            case ResourceCollectionState.StartCollecting:
                actionTimer = 0.4f;
                stateString = "StartAction";
                Context.Me.EventManager.SendEvent(EventId.ResourceCollectionStarted, Entity);
                break;
            case ResourceCollectionState.PerformAction:
                actionTimer = 1.2f;
                stateString = "PerformAction";
                break;
            case ResourceCollectionState.FinishCollecting:
                actionTimer = 1.2f;
                stateString = "FinishAction";
                break;
            case ResourceCollectionState.CarryItem:
                // Sent before CollectResource runs, so it comes before the change in the carried
                // amount.
                Context.Me.EventManager.SendEvent(EventId.ResourceCollectionAboutToCarryItem, Entity);
                actionTimer = 1.0f;
                if (Entity.Has<CharacterResourceComponent>())
                {
                    CharacterResourceComponent characterResource = Entity.Get<CharacterResourceComponent>();
                    if (EntityUtils.IsValidAndAlive(characterResource.ResourceSiteEntity) &&
                        characterResource.ResourceSiteEntity.Has<BuildingResourceComponent>())
                    {
                        // Whatever CollectResource returns becomes the carried amount; nothing is
                        // collected from a dead site or one lacking BuildingResourceComponent.
                        characterResource.SetResourceAmount(characterResource.ResourceSiteEntity.Get<BuildingResourceComponent>().CollectResource());
                    }
                }
                stateString = "CarryItem";
                break;
            case ResourceCollectionState.LastState:
                IsDone = true;
                break;
        }

        // Type and subtype are sent on every state switch, LastState included, and always ahead of
        // the state name.
        Context.Me.EventManager.SendEvent(EventId.ResourceCollectionActionTypeSet, Entity, actionType);
        Context.Me.EventManager.SendEvent(EventId.ResourceCollectionActionSubTypeSet, Entity, actionSubType);


        if (string.IsNullOrEmpty(stateString) == false)
        {
            Context.Me.EventManager.SendEvent(EventId.ResourceCollectionStateChanged, Entity, stateString);
        }
    }

	/// <summary>
	/// Food maps to action type 10; every other resource type gives 0.
	/// </summary>
	private int GetActionType()
	{
		int actionType = 0;
		if (Entity.Has<CharacterResourceComponent>())
		{
			CharacterResourceComponent characterResource = Entity.Get<CharacterResourceComponent>();
			ResourceType resourceType = characterResource.ResourceType;
			switch (resourceType)
			{
				case ResourceType.Food:
					actionType = 10;
					break;
			}
		}
		return actionType;
	}

	/// <summary>
	/// Re-rolled on each call, so the subtype may change between states of one collection. Wood
	/// gives 0 or 1, Stone gives 1 or 2, each about half the time, and other types give 0.
	/// </summary>
	private int GetActionSubType()
	{
		int actionSubType = 0;
		if (Entity.Has<CharacterResourceComponent>())
		{
            CharacterResourceComponent characterResource = Entity.Get<CharacterResourceComponent>();
			ResourceType resourceType = characterResource.ResourceType;
			switch (resourceType)
			{
				case ResourceType.Wood:
					// A Random.value above 0.5 picks 0 for Wood; 0.5 or less picks 1.
					actionSubType = Random.value > 0.5f ? 0 : 1;
					break;
				case ResourceType.Stone:
					actionSubType = Random.value > 0.5f ? 1 : 2;
					break;
			}
		}
		return actionSubType;
	}

    /// <summary>
    /// Rotation happens only in RotateTowardsResource; the timer check below runs every frame in
    /// every state.
    /// </summary>
    public override void Perform(float dt)
    {
        if (state == ResourceCollectionState.RotateTowardsResource)
        {
            Entity resourceSite = Entity.Get<CharacterResourceComponent>().ResourceSiteEntity;
            if (EntityUtils.IsValidAndAlive(resourceSite) &&
                EntityUtils.IsPositionInFront(Entity, resourceSite.Position, 0.98f) == false &&
                EntityUtils.IsPositionTooClose(Entity, resourceSite.Position, 0.5f) == false)
            {
                // The vertical part is dropped so the villager turns only about the up axis.
                Vector3 lookDirection = (resourceSite.Position - Entity.Position).normalized;
                lookDirection.y = 0.0f;
                Quaternion lookRotation = Quaternion.LookRotation(lookDirection, Vector3.up);
                // Turns at most 180 degrees per second, scaled by dt.
                Entity.GO.transform.rotation = Quaternion.RotateTowards(Entity.GO.transform.rotation, lookRotation, 180f * dt);
            }
            else
            {
                IsActionTimerPaused = false;
            }
        }

        if (actionTimer <= 0f && state != ResourceCollectionState.LastState)
        {
            // Moves one state per call; the new state's timer is set fresh, so each state lasts at
            // least one further Perform.
            SwitchState(state + 1);
        }
    }
}
