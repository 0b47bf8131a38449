/*
 * Creates or reuses an entity by uid and type. The type selects a setup step and a configure step
 * from the four sub-factories. Setup runs only when the pool has no entity for the uid. Team
 * switch, configure, placement and Create run on every call, in that order.
 */
using UnityEngine;

public class EntityFactory {
    public EntityFactory()
	{
    }

    public static Entity CreateEntity(string uid, EntityType type, TeamID teamId, Vector3 pos, Quaternion rotation) {
        System.Action<Entity, string, TeamID> SetupNewEntity = null;
        System.Action<Entity, string, TeamID> ConfigureEntity = null;

        // A type not listed leaves both delegates null, so invoking them throws
        // NullReferenceException.
        switch (type) {
            case EntityType.Building:
                SetupNewEntity  = EntityBuildingFactory.SetupNewEntity;
                ConfigureEntity = EntityBuildingFactory.ConfigureBuildingEntity;
                break;
            case EntityType.Character:
                SetupNewEntity  = EntityCharacterFactory.SetupNewEntity;
                ConfigureEntity = EntityCharacterFactory.ConfigureCharacterEntity;
                break;
            case EntityType.Projectile:
                SetupNewEntity  = EntityProjectileFactory.SetupNewEntity;
                ConfigureEntity = EntityProjectileFactory.ConfigureProjectileEntity;
                break;
            case EntityType.VFX:
                SetupNewEntity  = EntityVFXFactory.SetupNewEntity;
                ConfigureEntity = EntityVFXFactory.ConfigureVFXEntity;
                break;
        }

        Entity entity = null;
        if (Context.Me.PoolManager.HasEntity(uid)) {
            entity = Context.Me.PoolManager.GetEntity(uid);
        
        } else {
            GameObject newObject = new GameObject();
            entity = Entity.CreateEntity(newObject, uid);
            // Setup must precede the EntityRef so components exist before the GameObject links
            // back to the entity.
            SetupNewEntity(entity, uid, teamId);
            EntityRef entityRef = entity.GO.AddComponent<EntityRef>();
            entityRef.Entity = entity;
        }

        Utils.SwitchToTeam(teamId, entity);

        // Reset the entity data
        ConfigureEntity(entity, uid, teamId);

        SetPositionAndRotation(entity, pos, rotation);
        entity.Create();
        return entity;
    }

    /// <summary>
    /// Sets the team id on the entity and appends it to that team's entity list.
    /// </summary>
    private static void AddEntityToTeam(Entity entity, TeamID teamId) {
        entity.SetTeamId(teamId);
        
        EntityTeam team = Context.Me.TeamManager.GetTeam(teamId);
        team.EntityList.Add(entity);
    }

    private static void SetPositionAndRotation(Entity entity, Vector3 position, Quaternion rotation) {
        // Entities with a MoveComponent are moved through Teleport; others have their transform
        // set directly.
        if (entity.Has<MoveComponent>()) {
            entity.Get<MoveComponent>().Teleport(position);
        } else {
            entity.GO.transform.position = position;
        }

        entity.GO.transform.rotation = rotation;
    }

}
