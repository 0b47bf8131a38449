/*
 * Turns game events about one entity into Animator parameters on its view object. These are
 * triggers for death, attacks, idle reset and gathering state names; integers for the gathering
 * action type and subtype; and a smoothed SpeedPercent float. Entity events are matched against
 * this component's entity, and nothing happens when Initialize found no Animator. SpeedPercent is
 * refreshed on every update and on movement changes, using the MoveComponent moving flag or a
 * non-zero thumbstick, and it is set to zero on game over and pause.
 */
using UnityEngine;

public class AnimationComponent : EntityComponentBase
{
    private enum AnimationState
    {
        Idle,
        Walking,
        Working
    }

    private Animator Animator
    {
        get;
        set;
    }

    /// <summary>
    /// False until Initialize finds an Animator on the view object; every event handler and the
    /// speed update check it first.
    /// </summary>
    private bool IsAvailable
    {
        get;
        set;
    }

    private float currentSpeedPercent;
    private float speedPercentSetEndTime;
    /// <summary>
    /// Velocity state for Mathf.SmoothDamp, carried between ProcessMovement calls by ref.
    /// </summary>
    private float currentVelocity;

    private AnimationState animationState;

    /// <summary>
    /// Set from the last EntityThumbstickMoved event, so stick input drives the walk speed even
    /// when MoveComponent is not moving.
    /// </summary>
    private bool HasThumbstickMoved
    {
        get;
        set;
    }

    public AnimationComponent()
    {

    }

    /// <summary>
    /// The gathering events sent by the collect and deposit actions are observed here: state
    /// changes, action type and action subtype.
    /// </summary>
    public override void RegisterEvents()
    {
        ObserveEvent(EventId.EntityInitialized);
        ObserveEvent(EventId.EntityAboutToDeactivate);
        ObserveEvent(EventId.EntityMovementChanged);
        ObserveEvent(EventId.EntityThumbstickMoved);
        ObserveEvent(EventId.EntityWeaponReadyToFire);
        ObserveEvent(EventId.EntitySpecialReadyToFire);
        ObserveEvent(EventId.GameOver);
        ObserveEvent(EventId.GamePaused);
        ObserveEvent(EventId.ResourceCollectionStateChanged);
        ObserveEvent(EventId.ResourceCollectionActionTypeSet);
        ObserveEvent(EventId.ResourceCollectionActionSubTypeSet);
        ObserveEvent(EventId.VillagerBecameIdle);
    }

    public override void Initialize()
    {
        animationState = AnimationState.Idle;

        // The Animator is looked up only when the view object exists.
        GameObject viewGO = Entity.Get<ViewComponent>().ViewGO;
        if (viewGO != null)
        {
            Animator = viewGO.GetComponent<Animator>();
            IsAvailable = Animator != null;
        }

        HasThumbstickMoved = false;
        currentSpeedPercent = float.MaxValue;
        speedPercentSetEndTime = float.MaxValue;
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        if (IsAvailable == false)
        {
            return;
        }

        switch (eventId)
        {
            case EventId.EntityInitialized:
                break;
            case EventId.EntityAboutToDeactivate:
                {
                    // Death is triggered only for this entity and only while
                    // EntityUtils.IsEntityVisible reports it visible.
                    if (args.Entity != null && args.Entity == Entity && EntityUtils.IsEntityVisible(Entity))
                    {
                        Animator.SetTrigger("Death");
                    }
                    break;
                }
            case EventId.EntityMovementChanged:
                {
                    Entity entity = args.Entity;
                    if (entity != null && entity == Entity)
                    {
                        ProcessMovement(0f);
                    }
                    break;
                }
            case EventId.EntityThumbstickMoved:
                {
                    if (args.Entity != null && args.Entity == Entity)
                    {
                        // A zero vector clears the flag, so the speed falls back to the
                        // MoveComponent state.
                        HasThumbstickMoved = args.Vector3Value != Vector3.zero;
                    }
                    break;
                }
            case EventId.EntityWeaponReadyToFire:
                {
                    // The attack animation plays only while the entity stands still and is
                    // visible; a shot while moving gets no trigger.
                    if (args.Entity != null && args.Entity == Entity && EntityUtils.IsMoving(Entity) == false && EntityUtils.IsEntityVisible(Entity))
                    {
                        Animator.SetTrigger("Attack");
                    }
                }
                break;
            case EventId.EntitySpecialReadyToFire:
                {
                    if (args.Entity != null && args.Entity == Entity && EntityUtils.IsMoving(Entity) == false && EntityUtils.IsEntityVisible(Entity))
                    {
                        Animator.SetTrigger("SpecialAttack");
                    }
                }
                break;
            case EventId.GamePaused:
                {
                    // Only a pause with BoolValue true sets the speed to zero. Nothing here
                    // restores it on unpause; the next ProcessMovement call smooths it toward its
                    // target again.
                    if (IsAvailable && EntityUtils.IsEntityVisible(Entity) && args.BoolValue)
                    {
                        Animator.SetFloat("SpeedPercent", 0f);
                    }
                }
                break;
            case EventId.GameOver:
                {
                    if (IsAvailable && EntityUtils.IsEntityVisible(Entity))
                    {
                        Animator.SetFloat("SpeedPercent", 0f);
                    }
                }
                break;
            case EventId.VillagerBecameIdle:
                {
                    if (args.Entity != null && args.Entity == Entity && EntityUtils.IsMoving(Entity) == false && EntityUtils.IsEntityVisible(Entity))
                    {
                        Animator.SetTrigger("Reset");
                    }
                }
                break;
            case EventId.ResourceCollectionStarted:
                break;
            case EventId.ResourceCollectionStateChanged:
                {
                    if (args.Entity != null && args.Entity == Entity && string.IsNullOrEmpty(args.StringValue) == false)
                    {
                        // The string sent by the actions, such as StartAction, PerformAction,
                        // FinishAction, CarryItem or PutDownItem, is used directly as the trigger
                        // name, so it must match a trigger in the animator controller.
                        Animator.SetTrigger(args.StringValue);
                    }
                }
                break;
            case EventId.ResourceCollectionActionTypeSet:
                {
                    if (args.Entity != null && args.Entity == Entity)
                    {
                        // Receives 10 for food and 0 otherwise from the collect action.
                        Animator.SetInteger("ActionType", args.IntValue);
                    }
                }
                break;
            case EventId.ResourceCollectionActionSubTypeSet:
                {
                    if (args.Entity != null && args.Entity == Entity)
                    {
                        // Receives the collect action's random subtype, from 0 to 2 depending on
                        // the resource.
                        Animator.SetInteger("ActionSubType", args.IntValue);
                    }
                }
                break;
            case EventId.ResourceCollectionAboutToCarryItem:
                break;
            case EventId.BuildingSpawned:
                break;

            default:
                break;
        }
    }

    public override void DoUpdate(float dt)
    {
        ProcessMovement(dt);
    }

    /// <summary>
    /// The target speed is 1 while moving or steering with the thumbstick, and 0 otherwise.
    /// SmoothDamp eases from the Animator's current value with a 0.03 second smoothing time, so the
    /// blend changes gradually rather than snapping.
    /// </summary>
    private void ProcessMovement(float dt)
    {
        if (IsAvailable && EntityUtils.IsEntityVisible(Entity))
        {
            MoveComponent move = Entity.Get<MoveComponent>();
            float speedPercent = move.IsMoving || HasThumbstickMoved ? 1f : 0f;
            speedPercent = Mathf.SmoothDamp(Animator.GetFloat("SpeedPercent"), speedPercent, ref currentVelocity, 0.03f);
            Animator.SetFloat("SpeedPercent", speedPercent);
        }
    }

    private void SetAnimationState(AnimationState animationState)
    {
        this.animationState = animationState;
    }
}
