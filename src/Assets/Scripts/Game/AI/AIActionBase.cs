using UnityEngine;

public abstract class AIActionBase : EntityComponentBase
{
    protected float actionTime;     // nominal length of the action: the action timer starts from it
    protected float actionTimer;    // counts down while the action runs (see DoUpdate)
    protected float cooldownTime;   // after the action is done it is not chosen again for this long

    private float cooldownTimer;
    private bool isDone;

    public bool IsDone
    {
        get { return isDone; }
        protected set
        {
            isDone = value;
            if (isDone)
            {
                cooldownTimer = cooldownTime;
            }
        }
    }

    public bool IsInCooldown
    {
        get { return cooldownTimer > 0f; }
    }

    public bool IsActionTimerPaused
    {
        get;
        protected set;
    }

    public override void Initialize()
    {
        base.Initialize();
        isDone = false;
        actionTimer = 0f;
        cooldownTimer = 0f;
        IsActionTimerPaused = false;
    }

    public abstract void Evaluate(out float rank, out float weight);

    public virtual void StartAction()
    {
        isDone = false;
        IsActionTimerPaused = false;
        actionTimer = actionTime;
    }

    public virtual void Perform(float dt)
    {
    }

    // The brain updates all its actions before it performs the current one,
    // so timers are counted down here and the actions only read them.
    public override void DoUpdate(float dt)
    {
        base.DoUpdate(dt);

        if (cooldownTimer > 0f)
        {
            cooldownTimer -= dt;
        }

        if (isDone == false && IsActionTimerPaused == false && actionTimer > 0f)
        {
            actionTimer -= dt;
        }
    }
}
