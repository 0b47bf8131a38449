/*
 * Moves a character over the navmesh through a NavMeshAgent and keeps a facing rotation that the
 * character turns toward while standing still. StartMovingTo sets Destination and moves at once
 * unless a weapon cooldown from EntityPerformedAttack is running; in that case DoUpdate starts the
 * move when the delay runs out. SetManualDestination moves at once regardless of the cooldown, and
 * while that manual move lasts, automatic facing toward targets is skipped. Pausing stores the
 * destination and stops, and unpausing resumes it. Initialize must run before any update or move
 * because it fetches the agent that every other method uses.
 */
using UnityEngine;
using UnityEngine.AI;
using NodeCanvas.Framework;
using DG.Tweening;

public class MoveComponent : EntityComponentBase
{
    private Vector3 pausedDestination;
    private bool pausedDestinationSet;

    /// <summary>
    /// Fetched in Initialize. DoUpdate, DoLateUpdate and the movement methods use it without a null
    /// check.
    /// </summary>
    private NavMeshAgent navMeshAgent;

    /// <summary>
    /// Remaining weapon cooldown in seconds, during which automatic moves wait.
    /// </summary>
    private float timeBeforeMoving = 0;


    public MoveComponent()
    {
    }

    public float Speed { get; set; }

    public float TurnSpeed { get; set; }

    public bool IsMoving
    {
        get
        {
            // Counts as moving when the agent has a path, is still computing one, or has a speed
            // of at least 0.1 (a squared magnitude of 0.01).
            var isMoving = navMeshAgent != null && (navMeshAgent.hasPath ||
                navMeshAgent.pathPending ||
                (navMeshAgent.velocity.sqrMagnitude >= 0.01f));
            return isMoving;
        }
    }

    [SerializeField]
    public Vector3 Destination { get; private set; }

    public Quaternion DestinationRotation { get; private set; }

    public Vector3 ManualDestination { get; private set; }


    public override void RegisterEvents()
    {
        ObserveEvent (EventId.EntityPerformedAttack);
        ObserveEvent (EventId.EntityInitialized);
        ObserveEvent (EventId.EntityAboutToDeactivate);
        ObserveEvent (EventId.GameOver);
        ObserveEvent (EventId.GamePaused);
    }

    public override void OnEvent (EventId eventid, GameEvent args)
    {
        switch (eventid)
        {
            case EventId.GameOver:
                StopMoving();
                break;

            case EventId.GamePaused:
                var isPaused = args.BoolValue;
                if (isPaused)
                {
                    if (IsMoving)
                    {
                        // A destination is stored only if the character was moving, so idle
                        // characters stay idle after unpausing. The flag marks whether a value was
                        // stored, because a Vector3 cannot be null.
                        pausedDestination = Destination;
                        pausedDestinationSet = true;

                        StopMoving();
                    }
                }
                else
                {
                    if (pausedDestinationSet)
                    {
                        StartMovingTo (pausedDestination);
                        pausedDestinationSet = false;
                    }
                }
                break;

            case EventId.EntityInitialized:
            case EventId.EntityAboutToDeactivate:
                if (args.Entity != null && Entity == args.Entity)
                {
                    StopMoving();
                }
                break;

            case EventId.EntityPerformedAttack:
                if (args.Entity != null && args.Entity == Entity)
                {
                    if (Entity.Has<CharacterComponent>())
                    {
                        var weaponCooldown = Entity.Get<CharacterComponent> ().CharacterRow.WeaponCooldown;
                        if (weaponCooldown > 0)
                        {
                            // A cooldown of zero or less leaves any running delay unchanged.
                            timeBeforeMoving = weaponCooldown;
                        }
                    }
                }
                break;
        }
    }

    public override void Initialize()
    {
        timeBeforeMoving = 0;
        pausedDestination = Vector3.zero;
        pausedDestinationSet = false;
        // -Vector3.one stands for "no manual destination". DoUpdate compares Destination with it
        // to detect a manual move.
        ManualDestination = -Vector3.one;
        // Points the facing rotation toward the world origin. If the entity is already at the
        // origin, the rotation is left unchanged.
        SetDestinationRotation (Vector3.zero);

        navMeshAgent = Entity.GO.GetComponent<NavMeshAgent> ();
        navMeshAgent.speed = Speed;
        navMeshAgent.angularSpeed = TurnSpeed;
        navMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
        navMeshAgent.baseOffset = 0;
        navMeshAgent.stoppingDistance = 0.1f;

        // StopMoving also sets Destination to the current position.
        StopMoving();
    }

    public override void Destroy()
    {
        pausedDestination = Vector3.zero;
        pausedDestinationSet = false;
    }

    public override void DoUpdate (float dt)
    {
        if (!navMeshAgent.enabled)
        {
            return;
        }

        if (timeBeforeMoving > 0)
        {
            // For example, with a cooldown of 1.5 and frames of 0.5 seconds, the third frame
            // reaches 0 and moves to the latest Destination, including one set by StartMovingTo
            // during the delay.
            timeBeforeMoving -= dt;
            if (timeBeforeMoving <= 0)
            {
                MoveToDestination();
            }
        }

        // The move counts as manual only while the current Destination equals the manual one and
        // the agent is still moving. Once it arrives, target tracking resumes.
        var isManuallyMoving = Utils.IsEqual (Destination, ManualDestination) && IsMoving;

        Entity targetEntity = null;
        if (!isManuallyMoving)
        {
            var isEntityInRange = false;
            if (EntityUtils.GetValidTarget (Entity, out targetEntity))
            {
                isEntityInRange = Entity.Get<WeaponComponent>().IsInWeaponRange (targetEntity.Position);

                if (!IsMoving)
                {
                    // character should orient himself to the target if it's a new destination
                    if (isEntityInRange)
                    {
                        SetDestinationRotation (targetEntity.Position);
                    }
                }
            }
        }

        // turn towards destination
        if (!IsMoving && Quaternion.Angle (DestinationRotation, Entity.Rotation) > 1)
        {
            Entity.GO.transform.rotation = Quaternion.RotateTowards (Entity.Rotation, DestinationRotation, TurnSpeed * dt);
        }
    }

    private void SetDestinationRotation (Vector3 destinationPos)
    {
        // The direction is flattened to horizontal. A target at the same spot, or straight above
        // or below after flattening, keeps the previous rotation.
        if (!Utils.IsEqual (destinationPos, Entity.Position))
        {
            var dir = (destinationPos - Entity.Position).normalized;
            dir.y = 0;

            if (!Utils.IsEqual (dir, Vector3.zero))
            {
                DestinationRotation = Quaternion.LookRotation (dir, Vector3.up);
            }
        }
    }

    public override void DoLateUpdate (float dt)
    {
        base.DoLateUpdate (dt);

        // While the agent is disabled, the character is snapped back to height 0 whenever it
        // drifts more than 0.1 from it.
        if (!navMeshAgent.enabled)
        {
            // ensure Y position is 0
            if (!Utils.IsEqual (Entity.Position.y, 0, 0.1f))
            {
                var go = Entity.GO;
                var pos = Entity.Position;
                pos.y = 0;
                go.transform.position = pos;
            }

            return;
        }
    }

    public void SetManualDestination (Vector3 endPos)
    {
        ManualDestination = endPos;

        // A manual move ignores timeBeforeMoving and starts at once.
        Destination = endPos;
        MoveToDestination();
    }

    public void StartMovingTo (Vector3 endPos)
    {
        Destination = endPos;

        if (timeBeforeMoving <= 0)
        {
            MoveToDestination();
        }
    }

    private void MoveToDestination()
    {
        // On an inactive GameObject, Destination is still updated by the callers but no move
        // starts.
        if (!Entity.GO.activeSelf)
        {
            return;
        }
        if (TryEnsureNavmeshAgentIsOnNavMesh())
        {
            SetDestinationRotation (Destination);
            navMeshAgent.SetDestination (Destination);
            navMeshAgent.Resume();
            Context.Me.EventManager.SendEvent (EventId.EntityMovementChanged, Entity);
        }
    }

    public void StopMoving()
    {
        if (!Entity.GO.activeSelf)
        {
            return;
        }

        // set destination to current position to force stop
        Destination = Entity.GO.transform.position;

        if (TryEnsureNavmeshAgentIsOnNavMesh())
        {
            // Setting the destination, clearing the path and setting isStopped halt the agent.
            // Disabling and re-enabling it through the two helpers then restores its position and
            // rotation updates.
            navMeshAgent.SetDestination (Destination);
            navMeshAgent.ResetPath();
            navMeshAgent.isStopped = true;

            StopNavMeshAgent();
            StartNavMeshAgent();

            Context.Me.EventManager.SendEvent (EventId.EntityMovementChanged, Entity);
        }
    }

    private void StopNavMeshAgent()
    {
        navMeshAgent.Stop (true);
        navMeshAgent.updatePosition = false;
        navMeshAgent.updateRotation = false;
        navMeshAgent.enabled = false;
    }

    private void StartNavMeshAgent()
    {
        navMeshAgent.enabled = true;
        navMeshAgent.updatePosition = true;
        navMeshAgent.updateRotation = true;
    }

    public bool Teleport (Vector3 pos)
    {
        Entity.GO.transform.position = pos;
        Destination = pos;
        // The transform moves even when there is no agent, in which case the method returns false.
        return (navMeshAgent != null) && navMeshAgent.Warp (pos);
    }

    private bool TryEnsureNavmeshAgentIsOnNavMesh()
    {
        // An agent that is off the mesh is warped to the entity's current position. The result is
        // whatever isOnNavMesh reports afterwards, whether or not the warp succeeded.
        if (!navMeshAgent.isOnNavMesh)
        {
            var warped = navMeshAgent.Warp (Entity.Position);
            if (!warped)
            {
            }
        }
        return navMeshAgent.isOnNavMesh;
    }
}
