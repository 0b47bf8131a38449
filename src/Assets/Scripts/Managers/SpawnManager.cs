/*
 * Creates characters, enemies, buildings and the enemy spawn point through EntityFactory and adds
 * spawn effects. Buildings rise Y_OFFSET_BUILDING units from below their position over 1 s, after
 * an optional delay. When deactivated, they sink the same distance and are then hidden and flagged
 * as cleaned up. Characters handed to TryHandleEntityDeactivation are hidden and flagged five
 * seconds later through a timer. The bool it returns tells the caller whether this class took over
 * that entity's removal.
 */
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;

public class SpawnManager : ManagerBase {
    /// <summary>
    /// How far below its final height a building starts rising, and how far it sinks when removed.
    /// </summary>
    private const float Y_OFFSET_BUILDING = 7;

    public override void RegisterEvents(){
        base.RegisterEvents();
        Context.Me.EventManager.RegisterObserver(EventId.EntityAboutToDeactivate, this.OnEvent);
    }

    public override void OnEvent(EventId eventId, GameEvent args) {
        switch(eventId) {
            case EventId.EntityAboutToDeactivate: {
            }
            break;
        }
    }

    public Entity SpawnCharacter(string uid, Vector3 pos) {
        // Characters spawned without a team are Friendly.
        return this.SpawnCharacter(uid, pos, TeamID.Friendly);
    }
    
    public Entity SpawnCharacter(string uid, Vector3 pos, TeamID teamId) {
        Entity characterEntity = EntityFactory.CreateEntity(uid, EntityType.Character, teamId, pos, Quaternion.identity);
        
        Utils.PlayVFX("vfxEntitySpawn", characterEntity.Position, Quaternion.identity, null);
        
        return characterEntity;
    }

    public Entity SpawnBuilding(string uid, Vector3 pos, float spawnDelay = 0.0f, bool isBuildingSite = false) {
        // Buildings from this method are always Friendly.
        Entity buildingEntity = EntityFactory.CreateEntity(uid, EntityType.Building, TeamID.Friendly, pos, Quaternion.identity);
        
        //NOTE: animate building (float up)
        this.AnimateBuilding(buildingEntity, pos, pos.y - Y_OFFSET_BUILDING, pos.y, spawnDelay, isBuildingSite);

        //NOTE: play particle
        if (!isBuildingSite) {
            // Building sites appear without the spawn particle effect.
            Utils.PlayVFX("vfxBuildingSpawn", buildingEntity.Position, Quaternion.identity, null);
        }

        //NOTE: sent event to show UI
        Context.Me.EventManager.SendEvent(EventId.BuildingSpawned, buildingEntity);

        return buildingEntity;
    }

    /// <summary>
    /// Example: pos.y 0 spawning gives initialY -7 and finalY 0. The sequence activates the object,
    /// places it at y -7, waits spawnDelay, then eases up to 0 over 1 s. With activate false the
    /// object is not activated. After the move it is hidden and flagged as cleaned up.
    /// </summary>
    private void AnimateBuilding(Entity entity, Vector3 pos, float initialY, float finalY, float spawnDelay, bool isBuildingSite, bool activate = true) {
        if (entity.Sequence != null) {
            // Completing rather than just stopping the old sequence applies its end position and
            // runs its callbacks before the new one starts.
            entity.Sequence.Kill(true);
        }
        Sequence buildupSequence = DOTween.Sequence();
        // Stored on the entity so a later animation can end this one first.
        entity.Sequence = buildupSequence;

        float animTime = 1f;
        if (activate) {
            buildupSequence.AppendCallback(() => {
                entity.GO.SetActive(true);
            });
        }
        // The start position is set inside a callback so it takes effect when the sequence runs,
        // after the object is active.
        buildupSequence.AppendCallback(() => { entity.GO.transform.position = new Vector3(pos.x, initialY, pos.z); });
        buildupSequence.AppendInterval(spawnDelay);
        buildupSequence.Append(entity.GO.transform.DOMoveY(finalY, animTime, false).SetEase(Ease.OutQuad));
        if (!activate) {
            buildupSequence.AppendCallback(() => {
                entity.GO.SetActive(false);
            });
            buildupSequence.AppendCallback(entity.SetCleanedUpFlag);
        }

        buildupSequence.Play();
    }

    private void PlayBuildingSpawnSound(Entity entity) {
        if(entity != null) {
            Context.Me.EventManager.SendEvent(EventId.PlaySFX, entity.AudioSource, "SpawnedBuilding");
        }
    }

    public Entity SpawnEnemySpawnPoint() {
        // Random angle in radians around the origin.
        float angle = UnityEngine.Random.Range(0, 2 * Mathf.PI);
        // Both bounds are 24, so the point always lies on a radius-24 circle at ground level; an
        // angle of π/2 gives (0, 0, 24).
        int spawnRadius = UnityEngine.Random.Range(24, 24);
        Vector3 spawnPos = new Vector3(spawnRadius * Mathf.Cos(angle), 0f, spawnRadius * Mathf.Sin(angle));
        
        Entity spawnPointEntity = EntityFactory.CreateEntity("bldSpawnPoint", EntityType.Building, TeamID.Enemy, spawnPos, Quaternion.identity);
        
        return spawnPointEntity;
    }

    public Entity SpawnEnemy(string typeId, Vector3 pos) {
        Entity enemyEntity = EntityFactory.CreateEntity(typeId, EntityType.Character, TeamID.Enemy, pos, Quaternion.identity);

        //NOTE: play particle
        Utils.PlayVFX("vfxEntitySpawnRed", enemyEntity.Position, Quaternion.identity, null);
        
        return enemyEntity;
    }

    /// <summary>
    /// Returns false for null and for entities that are neither buildings nor characters, leaving
    /// their cleanup to the caller.
    /// </summary>
    public bool TryHandleEntityDeactivation(Entity entity) {
        bool handled = false;

        if (entity == null) {
            return handled;
        }

        Vector3 pos = entity.Position;

        if (EntityUtils.IsBuilding(entity)) {
            // Sinks the building from its current height to 7 units lower with no delay; the end
            // of the sequence hides it and flags it.
            this.AnimateBuilding(entity, pos, pos.y, pos.y - Y_OFFSET_BUILDING, 0.0f, true, false);
            handled = true;
        } else if (EntityUtils.IsCharacter(entity)) {
            // The entity goes along as the timer's cookie and comes back as the argument of
            // CleanUpCharacter after 5 s.
            Context.Me.TimerManager.RegisterTimer(5.0f, this.CleanUpCharacter, entity);
            handled = true;
        }

        return handled;
    }

    private void CleanUpCharacter(object entityCookie) {
        Entity entity = null;
        // The cookie arrives as object, so anything other than an Entity is ignored.
        if (entityCookie is Entity) {
            entity = entityCookie as Entity;
        }

        if (entity == null) {
            return;
        }

        // Plays the spawn effect at the character's spot as it disappears, then hides it and flags
        // it as cleaned up.
        Utils.PlayVFX("vfxEntitySpawn", entity.Position, Quaternion.identity, null);
        entity.GO.SetActive(false);
        entity.SetCleanedUpFlag();
    }
}
