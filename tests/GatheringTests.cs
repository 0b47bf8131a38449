/*
 * Checks villagers gathering in games with no enemies: food from a farm reaching storage and the
 * counters, the choice of storage for food, and a villager moving on to the next site when its own
 * is used up. Buildings are placed through the build popup, either with the Building button or
 * with BuildAt's tap on a shown site. Game.Friendly(...).Last() picks the newest entity of a type,
 * and component fields and event observers show which site and storage a villager uses.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GatheringTests
{
    // A new game whose nights bring no enemies, so that nothing but the villager's work changes the food.
    static void StartGameWithoutEnemies()
    {
        Game.StartNewGame();
        DebugEngine.Instance.spawnEnemies = false;
    }

    // Such a game with a farm built from the Building button and a villager trained.
    static void StartGameWithAFarmAndAVillager()
    {
        StartGameWithoutEnemies();
        Game.Click("Building");
        Player.Run(0.5f);
        Game.Click("Farm");
        Player.Run(0.5f);
        // No Run follows the Villager click, so callers start their waits right from it.
        Game.Click("Villager");
    }

    // Shows the sites, taps an empty site and builds on it from the build popup.
    static void BuildAt(float x, float z, string button)
    {
        Game.ShowBuildingSites();
        Player.TapWorld(x, z);
        // A one-second run lets the popup open before the named button is clicked.
        Player.Run(1f);
        Game.Click(button);
        Player.Run(1f);
    }

    [Fact]
    public void VillagerBringsFoodFromTheFarmAndGoesBack()
    {
        StartGameWithAFarmAndAVillager();
        Entity farm = Game.Friendly("bldFarm").Last();
        Entity villager = Game.Friendly("charVillager").Last();
        BuildingResourceComponent farmResource = farm.Get<BuildingResourceComponent>();
        CharacterResourceComponent carried = villager.Get<CharacterResourceComponent>();
        int food = Context.Me.ResourceManager.ResourceFood;
        int collected = Context.Me.StatsManager.GetCurrentStat(StatsManager.STAT_RES_FOOD_COLLECTED);

        // The first delivery is awaited for up to 15 seconds, and its size is then taken from the
        // difference instead of being assumed.
        Game.RunUntil(() => Context.Me.ResourceManager.ResourceFood > food, 15f);

        int brought = Context.Me.ResourceManager.ResourceFood - food;
        Assert.Equal(food + brought + "", Game.Text("FoodValue"));
        // The farm must have lost, from its maximum, exactly the amount brought.
        Assert.Equal(farmResource.ResourceMaxAmount - brought, farmResource.ResourceCurrentAmount);
        Assert.Equal(collected + brought, Context.Me.StatsManager.GetCurrentStat(StatsManager.STAT_RES_FOOD_COLLECTED));
        // A '+N' text on an object named Text is expected on screen for the delivery.
        Assert.Contains("text Text \"+" + brought + "\"", Game.Screen());
        Assert.Same(Game.Friendly("bldTownCenter").Last(), carried.ResourceStorageSiteEntity);
        Assert.Same(villager, farmResource.Worker);
        Assert.Equal(1, Context.Me.StatsManager.GetCurrentStat(StatsManager.STAT_FARMS_BUILT));

        // The distance is measured at the storage right after delivery; 2.5 seconds later the
        // villager must be closer to the farm.
        float atStorage = (villager.Position - farm.Position).magnitude;
        Player.Run(2.5f);
        Assert.Same(farm, carried.ResourceSiteEntity);
        Assert.True((villager.Position - farm.Position).magnitude < atStorage, "the villager does not walk back to the farm");
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void FoodGoesToTheNearestStorageThatTakesFood()
    {
        StartGameWithoutEnemies();
        // The debug full-resources event is sent so that the lumberyard, farm and mill below can
        // be afforded.
        Context.Me.EventManager.SendEvent(EventId.UIDebugFullResourcesClicked);
        Game.Click("Building");
        Player.Run(0.5f);
        Game.Click("Lumberyard");       // on the site next to the town center, at (-6, 0)
        Player.Run(1f);
        BuildAt(-11f, 0f, "Farm");      // 5 from the lumberyard, 11 from the town center
        BuildAt(-11f, 6f, "Mill");      // 6 from the farm
        Game.Click("Villager");
        CharacterResourceComponent carried = Game.Friendly("charVillager").Last().Get<CharacterResourceComponent>();

        // The lumberyard is closer to the farm, but the test expects the food to go to the mill.
        Game.RunUntil(() => carried.ResourceStorageSiteEntity != null, 15f);

        Assert.Same(Game.Friendly("bldFarm").Last(), carried.ResourceSiteEntity);
        Assert.Same(Game.Friendly("bldMill").Last(), carried.ResourceStorageSiteEntity);
    }

    [Fact]
    public void UsedUpSiteGoesAwayAndItsVillagerTakesTheNextSite()
    {
        StartGameWithAFarmAndAVillager();
        Entity farm = Game.Friendly("bldFarm").Last();
        CharacterResourceComponent carried = Game.Friendly("charVillager").Last().Get<CharacterResourceComponent>();
        Game.RunUntil(() => carried.ResourceSiteEntity == farm, 3f);
        // One unit is left in the farm, so the next harvest uses it up.
        farm.Get<BuildingResourceComponent>().SetResourceAmount(1);
        Game.Click("Building");
        Player.Run(0.5f);
        // The tree is built before the farm runs out, so it is there to become the villager's next
        // site.
        Game.Click("Tree");
        Entity tree = Game.Friendly("bldTree").Last();
        bool becameIdle = false;
        // The |= keeps the flag true once this villager has gone idle, whatever events come later.
        Context.Me.EventManager.RegisterObserver(EventId.VillagerBecameIdle, (id, args) => becameIdle |= args.Entity == carried.Entity);

        Game.RunUntil(() => carried.ResourceSiteEntity == tree, 15f);

        Assert.True(becameIdle);
        // Once used up, the farm must no longer be valid and alive, its amount must be 0, and the
        // villager must have switched to wood.
        Assert.False(EntityUtils.IsValidAndAlive(farm));
        Assert.Equal(0, farm.Get<BuildingResourceComponent>().ResourceCurrentAmount);
        Assert.Equal(ResourceType.Wood, carried.ResourceType);
        Assert.Same(carried.Entity, tree.Get<BuildingResourceComponent>().Worker);
    }
}
