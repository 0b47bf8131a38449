/*
 * Builds building entities from their data row in two steps. SetupNewEntity adds components by
 * building subtype and resource settings. ConfigureBuildingEntity then copies stats into them,
 * picks the view, sets health and plays the spawn sound. The second step reads components the
 * first one added, so it must run after it.
 */
using System;
using UnityEngine;

public class EntityBuildingFactory : EntityFactory
{
    public static void SetupNewEntity(Entity entity, string uid, TeamID teamId)
    {
        var row = BaseVO.GetVO<EntityVO>(uid);

        entity.Add<HealthComponent>();
        entity.Add<ViewComponent>();
        entity.Add<BuildingComponent>();
        entity.Get<BuildingComponent>().DataVO = row;
        entity.Get<BuildingComponent>().IsTargetable = row.IsTargetable;
        // Enum.Parse ignores case here and throws when the subtype names no BuildingType.
        BuildingType buildingType = (BuildingType)Enum.Parse(typeof(BuildingType), row.SubType, true);

        BuildingResourceComponent buildingResourceComponent = null;
        ResourceType resourceType;
        // The resource component is added only when the row names a resource other than Nothing.
        if (!string.IsNullOrEmpty(row.ResourceType))
        {
            resourceType = (ResourceType)Enum.Parse(typeof(ResourceType), row.ResourceType, true);
            if (resourceType != ResourceType.Nothing)
            {
                buildingResourceComponent = entity.Add<BuildingResourceComponent>();
                buildingResourceComponent.SetResourceType(resourceType, row.IsResourceStorage);
                if(!row.IsResourceStorage)
                {
                    // Only track resource amount for buildings that are non-storage buildings
                    buildingResourceComponent.SetResourceAmount(row.ResourceCapacity);
                }
            }
        }

        switch(buildingType)
        {
            case BuildingType.Barracks:
                entity.Add<BuildingBarracksComponent>();
                break;
            // In this switch only base turrets get targeting, weapon, turret rotation and archer
            // animation; subtypes other than these two get no extra component.
            case BuildingType.BaseTurret:
                entity.Add<TargetComponent>();
                entity.Add<WeaponComponent>();
                entity.Add<TurretComponent>();
                entity.Add<TurretArcherComponent>();
                WeaponType weaponType = (WeaponType)Enum.Parse(typeof(WeaponType), row.WeaponType, true);
                entity.Get<WeaponComponent>().WeaponType = weaponType;
                break;
        }
    }

    public static void ConfigureBuildingEntity(Entity entity, string uid, TeamID teamId)
    {
        var row = BaseVO.GetVO<EntityVO>(uid);
        BuildingType buildingType = (BuildingType)Enum.Parse(typeof(BuildingType), row.SubType, true);

        if(entity.Has<WeaponComponent>())
        {
            var wc = entity.Get<WeaponComponent>();
            wc.AttackPower = row.Attack;
            wc.WeaponRange = row.WeaponRange;
            // IsInWeaponRange reads the squared field, so it is recomputed here, e.g. a range of 6
            // gives 36.
            wc.WeaponRangeSquared = row.WeaponRange * row.WeaponRange;
            wc.CooldownTime = row.WeaponCooldown;
        }

        if (entity.Has<TargetComponent>())
        {
            // The property setter also updates VisionRangeSquared.
            entity.Get<TargetComponent>().VisionRange = row.TargetVisionRange;
        }

        entity.Get<BuildingComponent>().SetBuildingType(buildingType);

        // SetView keeps an existing view, so calling this again replaces only a half-resource
        // view.
        entity.Get<ViewComponent>().SetView(row);

        entity.Get<HealthComponent>().SetAllHealth(row.Health);

        Context.Me.EventManager.SendEvent(EventId.PlaySFX, entity.AudioSource, row.SpawnSound);
    }
}
