/*
 * Gives VFX entities a single component that is configured from the uid on each spawn.
 */
using UnityEngine;

public class EntityVFXFactory : EntityFactory {

    public EntityVFXFactory()
	{
    }

    public static void SetupNewEntity(Entity entity, string uid, TeamID teamId) {
        entity.Add<VFXComponent>();
    }

    public static void ConfigureVFXEntity(Entity entity, string uid, TeamID teamId) {
        entity.Get<VFXComponent>().Setup(uid);
    }

}
