/*
 * Checks training units against costs and the population limit. It covers resources taken, the
 * Archer refused while locked, new units' starting stats, houses raising the limit, and a maximum
 * that losing a house above it doesn't lower. Player.Run lets spawns finish before the friendly
 * lists and HUD are read.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class TrainingTests
{
    [Fact]
    public void VillagerAndWarriorButtonsTrainUnitsForTheirCost()
    {
        Game.StartNewGame();
        var resources = Context.Me.ResourceManager;
        int food = resources.ResourceFood, wood = resources.ResourceWood;

        Game.Click("Villager");
        Game.Click("Warrior");
        Game.Click("Archer");
        Player.Run(0.5f);

        // Single throws unless exactly one villager and one warrior were trained.
        Entity villager = Game.Friendly("charVillager").Single();
        Entity warrior = Game.Friendly("charWarrior").Single();
        Assert.Empty(Game.Friendly("charArcherWoman"));
        Assert.Equal("Unlock full version to train Archers!", Game.Text("NotificationText"));
        // The two trained units cost 25 food and 5 wood together, so the refused Archer took none
        // of the 10 wood it lists.
        Assert.Equal(food - 10 - 15, resources.ResourceFood);
        Assert.Equal(wood - 5, resources.ResourceWood);
        Assert.Equal("2/2", Game.Text("PopulationValue"));

        Assert.True(villager.Position.magnitude < 5f);
        Assert.Equal("Villager", villager.Get<ViewComponent>().ViewGO.name);
        Assert.NotNull(villager.GO.GetComponent<NavMeshAgent>());
        Assert.Equal(TeamID.Friendly, villager.TeamId);
        Assert.Equal(50f, villager.Get<HealthComponent>().CurHealth);
        Assert.Equal(120f, warrior.Get<HealthComponent>().CurHealth);
        Assert.Equal(12f, warrior.Get<WeaponComponent>().AttackPower);
        Assert.Equal(WeaponType.Melee, warrior.Get<WeaponComponent>().WeaponType);
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void PopulationLimitStopsTrainingUntilAHouseIsBuilt()
    {
        Game.StartNewGame();
        var resources = Context.Me.ResourceManager;
        var population = Context.Me.PopulationManager;

        Game.Click("Villager");
        Game.Click("Villager");
        Game.Click("Villager");
        Player.Run(0.5f);
        // At 2/2 the third villager is refused and its food is kept: 30 minus two villagers of 10
        // leaves 10.
        Assert.Equal(2, Game.Friendly("charVillager").Length);
        Assert.Equal(10, resources.ResourceFood);
        Assert.Equal("Build more houses!", Game.Text("NotificationText"));

        Game.Click("Building");
        Player.Run(0.5f);
        Game.Click("House");
        Player.Run(2f);
        // One house raises the maximum by 3, from 2 to 5.
        Assert.Equal(2 + 3, population.PopulationMax);

        Game.Click("Villager");
        Game.Click("Villager");
        Player.Run(0.5f);
        Assert.Equal(3, Game.Friendly("charVillager").Length);
        // The first click spends the last 10 food. The second finds none, so there are three
        // villagers and the HUD shows 3/5.
        Assert.Equal(0, resources.ResourceFood);
        Assert.Equal("3/5", Game.Text("PopulationValue"));

        // the chief takes no room, so his fall frees none
        HealthComponent chief = Context.Me.PlayerManager.Player.Get<HealthComponent>();
        chief.TakeDamage(chief.MaxHealth, null);
        Player.Run(0.5f);
        Assert.Equal("3/5", Game.Text("PopulationValue"));
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void AHouseLostPastTheGameMaximumLeavesTheMaximum()
    {
        Game.StartNewGame();
        DebugEngine.Instance.spawnEnemies = false;
        for (int i = 0; i < 17; i++)    // 2 + 16 houses of 3 make the game's maximum of 50; the 17th goes past it
        {
            // The debug event refills resources before each house, so cost never stops the loop.
            Context.Me.EventManager.SendEvent(EventId.UIDebugFullResourcesClicked);
            Game.Click("Building");
            Game.Click("House");
            Player.Run(0.5f);
        }
        Assert.Equal(17, Game.Friendly("bldHouse").Length);
        Assert.Equal(50, Context.Me.PopulationManager.PopulationMax);

        Game.Friendly("bldHouse").Last().Get<HealthComponent>().Die();
        Player.Run(0.5f);

        // Losing the seventeenth house leaves the maximum at 50.
        Assert.Equal(50, Context.Me.PopulationManager.PopulationMax);
    }
}
