/*
 * Drives one entity's AI. While an action is set, it calls Perform each update and clears the
 * action once IsDone is set. While no action is set, it queues itself with the AIBrainManager at
 * most every 0.1 seconds. OnActionFound takes the chosen action and starts it, and updates stop
 * while the AI is disabled or the entity is selected.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIBrainComponent : EntityComponentBase, IAIBrainComponent
{
    private const float ACTION_EVALUATION_INTERVAL = 0.1f;
    private float actionEvaluationTimer = 0;

    public AIBrainComponent()
	{
        
	}

    public AIActionBase CurrentAction
    {
        get;
        private set;
    }

    private bool IsEnabled
    {
        get;
        set;
    }

    public override void Initialize()
    {
        base.Initialize();
        CurrentAction = null;
        actionEvaluationTimer = 0f;
        IsEnabled = true;
    }

    /// <summary>
    /// Each added component is cast to AIActionBase and bound to this brain's entity.
    /// </summary>
    protected override void OnComponentAdded<T>(T component)
    {
        (component as AIActionBase).SetEntity(Entity);
    }

    /// <summary>
    /// A null action leaves the brain without an action, so it keeps queuing for evaluation.
    /// </summary>
    public void OnActionFound(AIActionBase action)
    {
        if (action == null)
        {
            return;
        }

        CurrentAction = action;
        if (CurrentAction != null)
        {
            CurrentAction.StartAction();
        }
    }

    public List<GameComponentBase> GetComponents()
    {
        return ComponentList;
    }

    public void EnableAI(bool enable)
    {
        IsEnabled = enable;
    }

    protected override bool CanUpdate()
    {
        // Selected entities are skipped, so the AI does not act on an entity while it is selected.
        return IsEnabled && EntityUtils.IsSelected(Entity) == false && base.CanUpdate();
    }

    public override void DoUpdate(float dt)
    {
        base.DoUpdate(dt);

        if (CanUpdate() == false)
        {
            return;
        }
        
        if (CurrentAction != null)
        {
            CurrentAction.Perform(dt);
            if (CurrentAction.IsDone)
            {
                CurrentAction = null;
            }
        }
        else
        {
            if (actionEvaluationTimer <= 0f)
            {
                actionEvaluationTimer = ACTION_EVALUATION_INTERVAL;
                Context.Me.AIBrainManager.QueueBrain(this);
            }
        }

        // The countdown runs only while the brain updates, so it is frozen while disabled or
        // selected. After an action ends, an expired timer lets the brain queue again on the next
        // update.
        if (actionEvaluationTimer > 0f)
        {
            actionEvaluationTimer -= dt;
        }
    }
}
