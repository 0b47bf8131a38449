/*
 * Holds a character's identity data: its uid, data row, spawn point, character type and profession
 * type. Other components read it, for example the hire and capture rules and the weapon cooldown
 * in MoveComponent. Its event handlers only filter for this entity and take no action.
 */
using UnityEngine;

public class CharacterComponent : EntityComponentBase
{
    public CharacterComponent()
    {
        // ProfessionType starts as Nothing. CharacterType keeps the enum default until
        // SetCharacterType is called.
        ProfessionType = ProfessionType.Nothing;
    }

    public string CharacterUid { get; set; }

    public EntityVO CharacterRow { get; set; }

    public Vector3 SpawnPoint { get; set; }

    /// <summary>
    /// Set only through SetCharacterType. CapturableComponent matches it against trigger-zone ids.
    /// </summary>
    public CharacterType CharacterType { get; private set; }

    public ProfessionType ProfessionType { get; private set; }

    public void SetCharacterType (CharacterType type)
    {
        CharacterType = type;
    }

    public void SetProfessionType (ProfessionType type)
    {
        ProfessionType = type;
    }

    public override void RegisterEvents()
    {
        Context.Me.EventManager.RegisterObserver (EventId.EntityInitialized, OnEvent);
        Context.Me.EventManager.RegisterObserver (EventId.EntityDied, OnEvent);
    }

    public override void OnEvent (EventId eventid, GameEvent args)
    {
        switch (eventid)
        {
            case EventId.EntityInitialized:
                if (args.Entity != null && args.Entity == Entity)
                {
                }
                break;

            case EventId.EntityDied:
                if (args.Entity != null && args.Entity == Entity)
                {
                }
                break;
        }
    }
}
