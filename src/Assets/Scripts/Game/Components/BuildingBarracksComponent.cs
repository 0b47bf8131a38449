/*
 * Sends a WarriorNeeded event for this barracks every 30 seconds of accumulated update time.
 */
using UnityEngine;

public class BuildingBarracksComponent : EntityComponentBase
{
    private float warriorRespawnTimer;
    private float WARRIOR_RESPAWN_DELAY = 30f;
    public BuildingBarracksComponent()
    {

    }

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void DoUpdate(float dt)
    {
        base.DoUpdate(dt);

        if (warriorRespawnTimer < WARRIOR_RESPAWN_DELAY)
        {
            warriorRespawnTimer += dt;
            // Resetting to zero keeps the outer check true, so the cycle repeats. With dt 0.5 the
            // event fires on every 60th update, and any time past 30 is dropped.
            if (warriorRespawnTimer >= WARRIOR_RESPAWN_DELAY)
            {
                warriorRespawnTimer = 0f;
                Context.Me.EventManager.SendEvent(EventId.WarriorNeeded, Entity);
            }
        }
    }
}
