/*
 * Keeps creeps stocked at the spawn points found under the level's creep spawn root. After a short
 * initial delay, each update counts down per-point respawn timers and spawns at most one creep at
 * an empty point whose timer has run out. When a character dies, its point is cleared and gets a
 * new random timer. Initialize gathers the points on the first call and only resets them on later
 * calls. Save and Load persist, per point, whether it holds a live creep, plus that creep's type,
 * team, health, position and timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreepManager : ManagerBase, ISaveable {
    private List<MobPointBehavior> mobPoints;
    /// <summary>
    /// Counts down once from 3 seconds; after it reaches zero it stays there and spawning runs
    /// every update.
    /// </summary>
    private float initialSpawnTimer;

    public override void RegisterEvents() {
        Context.Me.EventManager.RegisterObserver(EventId.GameStarted, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);
        Context.Me.EventManager.RegisterObserver(EventId.GameOver, OnEvent);
    }

    public override void OnEvent(EventId eventid, GameEvent args) {
        switch (eventid) {
            case EventId.GameStarted:
            case EventId.GameOver:
                break;
            case EventId.EntityDied:
                if (args.Entity != null && args.Entity.Has<CharacterComponent>()) {
                    ResetDeadCreepSite(args.Entity);
                }
                break;
        }
    }

    public override void Initialize() {
        initialSpawnTimer = 3.0f; // quick spawn of creeps upon beginning of level

        // Points are collected only once, from the spawn root's direct children that carry a
        // MobPointBehavior. Later calls reuse the list and just clear each point's creep and roll
        // a new timer.
        if (mobPoints == null) {
            mobPoints = new List<MobPointBehavior>();
            GameObject mobPointsRootGO = Context.Me.LevelManager.CreepSpawnRoot;
            for (int i = 0; i < mobPointsRootGO.transform.childCount; i++) {
                Transform mobTransform = mobPointsRootGO.transform.GetChild(i);
                if (mobTransform != null) {
                    MobPointBehavior mobPoint = mobTransform.GetComponent<MobPointBehavior>();
                    if (mobPoint != null) {
                        mobPoints.Add(mobPoint);
                        mobPoint.Entity = null;
                        mobPoint.respawnTimer = GetRespawnTime();
                    }
                }
            }
        }
        else {
            for (int i = 0; i < mobPoints.Count; i++) {
                MobPointBehavior mobPoint = mobPoints[i];
                mobPoint.Entity = null;
                mobPoint.respawnTimer = GetRespawnTime();
            }
        }
    }

    public override void DoUpdate(float dt) {
        // quick spawn of creeps upon beginning of level
        if (initialSpawnTimer > 0) {
            initialSpawnTimer -= dt;
        }

        if (initialSpawnTimer <= 0) {
            CheckEmptySitesAndSpawnMobs(dt);
        }
    }

    private float GetRespawnTime() {
        // Each point gets its own random delay between the configured minimum and maximum.
        return Random.Range(DebugEngine.Instance.creepRespawnTimeMin, DebugEngine.Instance.creepRespawnTimeMax);
    }

    /// <summary>
    /// Only the first point holding the dead entity is reset. A character that belongs to no point
    /// changes nothing.
    /// </summary>
    private void ResetDeadCreepSite(Entity entity) {
        for (int i = 0; i < mobPoints.Count; i++) {
            MobPointBehavior mobPoint = mobPoints[i];
            if (mobPoint.Entity == entity) {
                mobPoint.Entity = null;
                mobPoint.respawnTimer = GetRespawnTime();
                break;
            }
        }
    }

    private void CheckEmptySitesAndSpawnMobs(float dt) {
        for (int i = 0; i < mobPoints.Count; i++) {
            MobPointBehavior mobPoint = mobPoints[i];
            // Timers only count down to just below zero and stop there, including on points that
            // currently hold a creep.
            if (mobPoint.respawnTimer > 0) {
                mobPoint.respawnTimer -= dt;
            }
        }

        for (int i = 0; i < mobPoints.Count; i++) {
            MobPointBehavior mobPoint = mobPoints[i];
            if (mobPoint.Entity == null && mobPoint.respawnTimer <= 0) {
                SpawnMob(mobPoint);
                // Stops after the first successful spawn, so at most one creep appears per update.
                // A premium point that stays locked leaves Entity null, and the loop moves on to
                // the next point.
                if (mobPoint.Entity != null) {
                    break;
                }
            }
        }
    }

    private void SpawnMob(MobPointBehavior mob) {
        // Non-premium points always spawn; premium points spawn only in the unlocked version.
        if (!mob.isPremium || (mob.isPremium && DebugEngine.Instance.IsUnlockedVersion())) {
            Entity entity = Context.Me.SpawnManager.SpawnCharacter(mob.EntityTypeId, mob.transform.position, mob.TeamId);
            mob.Entity = entity;
        }
    }

    private void SaveEntity(ES2Writer writer, Entity entity) {
        writer.Write(entity.TypeId);
        writer.Write((int)entity.TeamId);

        writer.Write(entity.Get<HealthComponent>().CurHealth);
        writer.Write(entity.Position);
    }

    /// <summary>
    /// Must read fields in the order Save writes them: a validity flag, then type id, team, health,
    /// position and timer. It reads only as many records as both the saved count and the current
    /// point list allow, so 5 saved records with 3 points reads the first 3. Points whose record is
    /// flagged invalid are left unchanged.
    /// </summary>
    public void Load(ES2Reader reader) {
        int mobPointCount = reader.Read<int>();
        for (int i = 0; i < mobPoints.Count && i < mobPointCount; i++) {
            MobPointBehavior mobPoint = mobPoints[i];

            bool entityIsValid = reader.Read<bool>();
            if (entityIsValid) {
                string entityTypeId = reader.Read<string>();
                TeamID entityTeamId = (TeamID)reader.Read<int>();

                float curHealth = reader.Read<float>();
                Vector3 position = reader.Read<Vector3>();

                Entity entity = Context.Me.SpawnManager.SpawnCharacter(entityTypeId, position, entityTeamId);

                // The creep is spawned fresh, so its saved health is applied after spawning.
                entity.Get<HealthComponent>().SetCurHealth(curHealth);

                mobPoint.Entity = entity;
                mobPoint.respawnTimer = reader.Read<float>();
            }
        }
    }

    public void Save(ES2Writer writer) {
        // The count is written first so Load knows how many records follow. A respawn timer is
        // written only for points with a valid creep, matching Load.
        writer.Write(mobPoints.Count);
        for (int i = 0; i < mobPoints.Count; i++) {
            MobPointBehavior mobPoint = mobPoints[i];
            
            bool entityIsValid = EntityUtils.IsValid(mobPoint.Entity);
            writer.Write(entityIsValid);
            if (entityIsValid) {
                SaveEntity(writer, mobPoint.Entity);

                writer.Write(mobPoint.respawnTimer);
            }
        }
    }
}
