/*
 * Wraps a GameObject as a game entity with a type id, a team, an audio source and a tween
 * sequence. CreateEntity attaches and configures it, and initialization activates it and announces
 * it. Deactivate announces the end and tears the entity down, then either hands it back to the
 * spawn manager for reuse or hides it. Updates run only while the entity is active.
 */
using UnityEngine;
using DG.Tweening;

public class Entity : GameComponentBase {
    public string TypeId { get; private set; }

    public bool IsActive { get; private set; }
    public bool IsCleanedUp { get; private set; }

    // Shortcuts:
    public Transform Transform { 
        get { 
            return GO.transform; 
        } 
    }

    public Vector3 Position {
        get {
            return GO.transform.position;
        }
    }

    public Quaternion Rotation {
        get {
            return GO.transform.rotation;
        }
    }

    public TeamID TeamId { get; set; }

    public AudioSource AudioSource { get; private set; }

    public Sequence Sequence { get; set; }

    /// <summary>
    /// Names the object after its type id and puts it on the user-input layer. It reuses an
    /// existing AudioSource, or adds one at volume 0.5 that does not play on awake.
    /// </summary>
    public static Entity CreateEntity(GameObject go, string typeId) {
        Entity e = go.AddComponent<Entity>();
        e.TypeId = typeId;

        e.SetGO(go);

        e.GO.name = typeId;
        e.GO.layer = LayerMask.NameToLayer(Constants.LAYER_USER_INPUT);

        // Debug
        e.UpdateDebugInfo();

        if (e.AudioSource == null) {
            e.AudioSource = e.GO.GetComponent<AudioSource>();
            if (e.AudioSource == null) {
                e.AudioSource = e.GO.AddComponent<AudioSource>();
                e.AudioSource.playOnAwake = false;
                e.AudioSource.volume = 0.5f;
            }
        }

        e.Sequence = null;

        return e;
    }

    public void SetTeamId(TeamID teamId) {
        TeamId = teamId;
        UpdateDebugInfo();
    }

    public void UpdateDebugInfo() {
    }

    protected override void OnInitialized() {
        Activate();

        Context.Me.EventManager.SendEvent(EventId.EntityInitialized, this);
    }
       
    /// <summary>
    /// Every component added here must be an EntityComponentBase so that it can be linked back to
    /// this entity.
    /// </summary>
    protected override void OnComponentAdded<T>(T component) {
        (component as EntityComponentBase).SetEntity(this);
    }

    protected override bool CanUpdate() {
        return IsActive;
    }

    public override void DoUpdate(float dt) {
        base.DoUpdate(dt);
    }

    public override void DoLateUpdate(float dt) {
        base.DoLateUpdate(dt);
    }

    // ========== LIFECYCLE ==========
    public void Activate() {
        IsActive = true;
        IsCleanedUp = false;
        GO.SetActive(true);

        // Debug
        UpdateDebugInfo();
    }

    public void SetCleanedUpFlag() {
        if (IsCleanedUp) return;

        IsCleanedUp = true;
    }

    /// <summary>
    /// The event goes out first, while the entity is still active. If the spawn manager declines
    /// the entity, its GameObject is disabled and it is marked cleaned up; otherwise those steps
    /// are left to the spawn manager.
    /// </summary>
    public void Deactivate() {
        Context.Me.EventManager.SendEvent(EventId.EntityAboutToDeactivate, this);

        Destroy();
        IsActive = false;

        // Give back to spawnmanager using the same instance later:
        if (!Context.Me.SpawnManager.TryHandleEntityDeactivation(this)) {
            GO.SetActive(false);
            IsCleanedUp = true;
        }

        UpdateDebugInfo();
    }
}
