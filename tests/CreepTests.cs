/*
 * Plays a new game against the creeps at named mob points under CreepSpawnRoot: a deer, a troll
 * and a bounty hunter, and it also covers the crystal mine zone. SpawnedMobPoint waits until the
 * creep of a point is alive. Hunt taps the creep's current position once a second, so the selected
 * chief keeps chasing it, and fails the test if the condition is not met in time.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CreepTests
{
    // The mob point named name under CreepSpawnRoot, once its creep has spawned.
    static MobPointBehavior SpawnedMobPoint(string name)
    {
        var point = Context.Me.LevelManager.CreepSpawnRoot.transform.Find(name).GetComponent<MobPointBehavior>();
        // RunUntil polls in tenths of a second and fails after 20 seconds, so a creep that takes
        // longer than that to spawn fails the test here.
        Game.RunUntil(() => EntityUtils.IsValidAndAlive(point.Entity), 20f);
        return point;
    }

    // The selected chief is sent at the creep by tapping it, again each second (it wanders), until done.
    static void Hunt(Entity creep, Func<bool> done, float seconds)
    {
        // The done check runs before each tap, so no tap is sent once the goal is met, and there
        // are at most seconds taps in all.
        for (float t = 0; t < seconds && !done(); t += 1f)
        {
            Player.TapWorld(creep.Position.x, creep.Position.z);
            Player.Run(1f);
        }
        Assert.True(done(), "the hunt did not end");
    }

    [Fact]
    public void DeerWandersAndKilledRewardsItsFood()
    {
        Game.StartNewGame();
        var point = SpawnedMobPoint("DeerPoint2");
        Entity deer = point.Entity;
        Player.Run(2f);
        Assert.True(Vector3.Distance(deer.Position, point.transform.position) > 1f, "the deer did not wander");
        int food = Context.Me.ResourceManager.ResourceFood;

        Hunt(deer, () => !deer.IsActive, 30f);

        // Food is checked as 10 per deer killed, because the stat may count more than one deer by
        // the end of the hunt.
        int deersKilled = Context.Me.StatsManager.GetCurrentStat(StatsManager.STAT_DEERS_KILLED);
        Assert.True(deersKilled >= 1);
        Assert.Equal(food + 10 * deersKilled, Context.Me.ResourceManager.ResourceFood);
        Assert.Equal(Context.Me.ResourceManager.ResourceFood.ToString(), Game.Text("FoodValue"));
    }

    [Fact]
    public void KilledCreepRespawnsAtItsMobPoint()
    {
        Game.StartNewGame();
        var point = SpawnedMobPoint("DeerPoint2");
        Entity deer = point.Entity;
        Hunt(deer, () => !deer.IsActive, 60f);
        // The point must hold no entity, and its timer must lie within the respawn bounds, with
        // the lower bound allowing up to one second already elapsed.
        Assert.Null(point.Entity);
        Assert.InRange(point.respawnTimer, DebugEngine.Instance.creepRespawnTimeMin - 1f, DebugEngine.Instance.creepRespawnTimeMax);

        // The same point object is checked again, now holding a new hostile creep within 3 units
        // of it.
        SpawnedMobPoint("DeerPoint2");
        Assert.Equal(TeamID.Hostile, point.Entity.TeamId);
        Assert.True(Vector3.Distance(point.Entity.Position, point.transform.position) < 3f);
    }

    [Fact]
    public void CapturableCreepDefeatedJoinsTheVictorsTeam()
    {
        Game.StartNewGame();
        Entity chief = Context.Me.SelectionManager.SelectedEntity;
        Entity troll = SpawnedMobPoint("MonsterPoint").Entity;

        // This hunt ends when the troll stops being hostile, not when it dies.
        Hunt(troll, () => troll.TeamId != TeamID.Hostile, 40f);

        Assert.True(chief.Get<HealthComponent>().CurHealth < chief.Get<HealthComponent>().MaxHealth, "the troll did not fight back");
        Assert.Equal(TeamID.Friendly, troll.TeamId);
        Assert.True(troll.IsActive && troll.Get<CapturableComponent>().IsCaptured);
        // Max health is compared to 3 decimal places against 90 times the captured multiplier.
        Assert.Equal(90f * DebugEngine.Instance.capturedHealthStatMultiplier, troll.Get<HealthComponent>().MaxHealth, 3);
        Assert.Equal("Captured Troll!", Game.Text("NotificationText"));
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void HireableCreepTargetedIsHiredForItsCost()
    {
        Game.StartNewGame();
        Entity hunter = SpawnedMobPoint("BountyHunterPoint").Entity;

        Hunt(hunter, () => Game.Shows("HireTargetButton"), 30f);
        Assert.Contains("button HireTargetButton \"hire bounty hunter\"", Game.Screen());
        // No Run follows this click, so the team change, the food spent and the notice are checked
        // as immediate results of the click.
        Game.Click("HireTargetButton");

        Assert.Equal(TeamID.Friendly, hunter.TeamId);
        Assert.Equal(30 - 20, Context.Me.ResourceManager.ResourceFood);
        Assert.Equal("Hired Bounty Hunter!", Game.Text("NotificationText"));
        Assert.False(Game.Shows("HireTargetButton"));
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void UnitEnteringTheCrystalMineCapturesIt()
    {
        Game.StartNewGame();
        Entity chief = Context.Me.SelectionManager.SelectedEntity;
        Assert.True(chief.Get<HealthComponent>().isAtBase);

        // Only one tap is sent; RunUntil then waits up to 15 seconds for the mine to be captured.
        Player.TapWorld(22f, -22f);
        Game.RunUntil(() => Context.Me.TriggerZoneManager.IsMineCaptured, 15f);

        Assert.Equal("Crystal Mine Captured!", Game.Text("NotificationText"));
        Assert.False(chief.Get<HealthComponent>().isAtBase);
    }
}
