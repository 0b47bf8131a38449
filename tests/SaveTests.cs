/*
 * Checks saving and loading. Quitting or going home writes a save, continuing rebuilds the same
 * world, a save of another version is refused, and a new game or a defeat removes the save.
 * GameState flattens the world into strings, so the state before and after loading is compared
 * with one Equal. Pausing is checked here too: a moving chief and the time of day must freeze,
 * then go on after Resume.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests
{
    // The friendly and enemy entities (type, health, ground place, worker), the resources with their maxima, the day and its time.
    static List<string> GameState()
    {
        var state = new List<string>();
        foreach (TeamID team in new[] { TeamID.Friendly, TeamID.Enemy })
        {
            foreach (Entity e in Context.Me.TeamManager.GetTeam(team).EntityList.Where(EntityUtils.IsValidAndAlive))
            {
                bool worker = e.Has<BuildingResourceComponent>() && e.Get<BuildingResourceComponent>().HasWorker();
                // Positions are printed with one decimal, so an x of 5.97 prints as 6.0, and small
                // drift after loading still compares equal.
                state.Add(string.Format("{0} {1} {2:0.0} {3:0.0} {4}", e.TypeId, e.Get<HealthComponent>().CurHealth, e.Position.x, e.Position.z, worker));
            }
        }
        // The entity lines are sorted so EntityList order doesn't matter. The resource and day
        // lines are added after the sort, so they always stay last.
        state.Sort();
        ResourceManager r = Context.Me.ResourceManager;
        state.Add(string.Join(" ", r.ResourceFood, r.ResourceFoodMax, r.ResourceWood, r.ResourceWoodMax, r.ResourceGold, r.ResourceGoldMax));
        state.Add(Context.Me.GameplayManager.Days + " " + Context.Me.DayNightManager.currentTimeOfDay);
        return state;
    }

    [Fact]
    public void QuitSavesTheGameAndContinueBringsItBack()
    {
        Game.StartNewGame();
        Game.Click("Warrior");
        Game.Click("Building");
        Player.Run(1f);
        Game.Click("Farm");
        Player.Run(2f);
        Game.Click("Villager");
        Game.Click("Building");         // shows the sites again, as a continued game does
        Player.Run(3f);
        List<string> saved = GameState();
        // A farm at (-6, 0) with 100 health and True for a worker shows the villager is working
        // there before the save.
        Assert.Contains(saved, l => l.StartsWith("bldFarm 100 -6.0 0.0 True"));

        Player.SendMessageToAll("OnApplicationQuit");
        Game.Start(false);
        Game.Click("ContinueGame");

        // Equal on two lists compares item by item in order, which the sort in GameState makes
        // stable.
        Assert.Equal(saved, GameState());
        Assert.Contains("Log: SaveGameManager: Loaded data", Game.Log);
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void ASaveOfAnotherVersionIsRefusedAndTheGameStartsFresh()
    {
        Game.Start();
        // Writes a save file that holds only the version string prod1.8. The error expected below
        // reports prod1.9 as the actual version.
        using (ES2Writer writer = ES2Writer.Create("vikingvillage.sav"))
        {
            writer.Write("prod1.8");
            writer.Save(false);
        }
        Game.Start(false);
        Game.Click("ContinueGame");

        Assert.Contains("Error: Save game version mismatch - saved version: prod1.8, actual version: prod1.9", Game.Log);
        Assert.True(Context.Me.IsGameActive);
        Assert.True(EntityUtils.IsValid(Context.Me.PlayerManager.Player));
        // 30 food, a valid player and an active game show the refused load led into a newly
        // started game.
        Assert.Equal(30, Context.Me.ResourceManager.ResourceFood);
    }

    [Fact]
    public void HomeSavesTheGameAndANewGameOrAGameOverDeletesTheSave()
    {
        Game.StartNewGame();
        Game.Click("PauseButton");
        Game.Click("Home");
        Player.Run(1f);
        Assert.True(Context.Me.SaveGameManager.DoesSaveFileExist());
        Assert.True(Game.Shows("ContinueGame"));

        Game.Click("Start");
        Game.Click("YesNewGame");
        Game.Click("FixedDays");
        // Choosing a mode after agreeing to a new game has already removed the save, with no
        // Player.Run needed.
        Assert.False(Context.Me.SaveGameManager.DoesSaveFileExist());

        Player.SendMessageToAll("OnApplicationFocus", false);
        Assert.True(Context.Me.SaveGameManager.DoesSaveFileExist());
        Entity townCenter = Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList.First(e => EntityUtils.IsBuildingType(e, BuildingType.TownCenter, TeamID.Friendly));
        // Damage equal to the town center's MaxHealth ends the game, and the save is gone right
        // away.
        townCenter.Get<HealthComponent>().TakeDamage(townCenter.Get<HealthComponent>().MaxHealth, null);
        Assert.True(Context.Me.GameplayManager.HasGameEnded());
        Assert.False(Context.Me.SaveGameManager.DoesSaveFileExist());
    }

    [Fact]
    public void PauseStopsTheSimulationAndResumeGoesOn()
    {
        Game.StartNewGame();
        Entity chief = Context.Me.PlayerManager.Player;
        Player.TapWorld(3f, -3f);
        Player.Run(0.3f);
        Game.Click("PauseButton");
        // Position and time of day are read after the pause click and must be unchanged after two
        // more seconds.
        Vector3 place = chief.Position;
        float timeOfDay = Context.Me.DayNightManager.currentTimeOfDay;
        Player.Run(2f);
        Assert.Equal(place, chief.Position);
        Assert.Equal(timeOfDay, Context.Me.DayNightManager.currentTimeOfDay);

        Game.Click("Resume");
        Player.Run(2f);
        Assert.True(Vector3.Distance(chief.Position, new Vector3(3f, 0f, -3f)) < 0.5f);
        Assert.True(Context.Me.DayNightManager.currentTimeOfDay > timeOfDay);

        // The info popup pauses the game too, and Close resumes it, with no Player.Run in between.
        Game.Click("InfoButton");
        Assert.True(Context.Me.IsGamePaused);
        Game.Click("Close");
        Assert.False(Context.Me.IsGamePaused);
    }
}
