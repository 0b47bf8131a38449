/*
 * Sets up projectile entities with fixed stats from one shared data row. SetExtraParams must be
 * called after EntityFactory.CreateEntity, because it overwrites the position and facing that
 * CreateEntity applies and then launches the projectile.
 */
using UnityEngine;

public class EntityProjectileFactory : EntityFactory {

    public EntityProjectileFactory()
	{
    }

    public static void SetupNewEntity(Entity entity, string uid, TeamID teamId) {
        entity.Add<ProjectileMoveComponent>();
        entity.Add<HealthComponent>();
        entity.Add<ViewComponent>();
    }

    public static void ConfigureProjectileEntity(Entity entity, string uid, TeamID teamId) {
        entity.GO.transform.position = Vector3.zero;

        // The row is always "projectileBasic", whatever uid was passed.
        EntityVO entityVO = BaseVO.GetVO<EntityVO>("projectileBasic");
        
        entity.Get<ViewComponent>().SetView(entityVO);
        entity.Get<HealthComponent>().SetAllHealth(1.0f);
        ProjectileMoveComponent projectileMove = entity.Get<ProjectileMoveComponent>();
        projectileMove.Speed = 24.0f;
        projectileMove.TurnSpeed = 360.0f;
    }

    public static void SetExtraParams(Entity entity, Vector3 fromPos, Vector3 toPos, Entity target, Entity attacker, float attackPower) {
        entity.GO.transform.position = fromPos;
        // LookAt faces the projectile toward toPos, replacing any rotation given at creation.
        entity.GO.transform.LookAt(toPos);

        entity.Get<ProjectileMoveComponent>().Target = target;
        entity.Get<ProjectileMoveComponent>().Attacker = attacker;
        entity.Get<ProjectileMoveComponent>().AttackPower = attackPower;
        entity.Get<ProjectileMoveComponent>().StartMovingTo(fromPos, toPos);
    }

}
