/*
 * Drives the game through its menus by clicking, then checks the state that results. The three
 * cases are starting a fixed-days village, being refused the locked modes, and being asked before
 * a saved game is overwritten. Each test begins with Game.Start. Player.Run lets game time pass
 * between clicks, so menu changes and spawns settle before the asserts read them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NewGameTests
{
    static GameObject Find(string name)
    {
        // First throws when no scene object has the name, so a renamed object fails the test here
        // rather than at the assert that uses it.
        return Player.AllSceneObjects().First(o => o.name == name);
    }

    [Fact]
    public void FixedDaysStartsAVillageWithTheHud()
    {
        Game.Start();
        Game.Click("Start");
        Player.Run(1f);
        Game.Click("FixedDays");
        // The asserts below compare the menu and HUD CanvasGroup alpha to exactly 0 and 1, so
        // these three seconds of play come before any of them.
        Player.Run(3f);

        var me = Context.Me;
        Assert.True(me.GameplayManager.HasGameStarted() && me.GameplayManager.IsGameModeFixedDays());
        Assert.False(me.GameplayManager.IsDifficultyHard());
        Assert.Equal(0f, Find("MainMenu").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1f, Find("GameHUD").GetComponent<CanvasGroup>().alpha);
        Assert.True(me.LevelManager.LevelRootGo.activeSelf);
        Assert.False(me.LevelManager.MainMenuLevelRootGo.activeSelf);

        Assert.Equal(Vector3.zero, Game.Friendly("bldTownCenter").FirstOrDefault().Position);
        Assert.Equal(new Vector3(0f, 0f, -6f), Game.Friendly("bldArcherTower").FirstOrDefault().Position);
        Assert.NotNull(Game.Friendly("bldBuildingSite").FirstOrDefault());
        Entity chief = me.PlayerManager.Player;
        Assert.Equal("charPlayer", chief.TypeId);
        Assert.Same(chief, me.SelectionManager.SelectedEntity);

        // The HUD is compared with the DebugEngine starting resources as strings, so these checks
        // follow whatever values DebugEngine holds instead of fixed numbers.
        Assert.Equal(DebugEngine.Instance.resourceFood.ToString(), Game.Text("FoodValue"));
        Assert.Equal(DebugEngine.Instance.resourceWood.ToString(), Game.Text("WoodValue"));
        Assert.Equal(DebugEngine.Instance.resourceGold.ToString(), Game.Text("GoldValue"));
        Assert.Equal("0/2", Game.Text("PopulationValue"));
        Assert.Equal("days: 0/5", Game.Text("ShipProgressText"));

        // first game: the info popup pauses until Close
        Assert.True(Game.Shows("InfoPopup") && me.IsGamePaused);
        Game.Click("Close");
        Player.Run(0.5f);
        Assert.False(me.IsGamePaused);

        var screen = Game.Screen();
        // Game.Screen lines read as kind, name and quoted label, in screen order. A button's cost
        // lines follow it, so villager + 1 is the Villager food cost and archer + 2 is the Archer
        // wood cost. If the button line is missing, IndexOf gives -1 and the compare reads the
        // first line and fails.
        int villager = screen.IndexOf("button Villager \"Villager\"");
        Assert.Equal("text FoodCostValue \"10\"", screen[villager + 1]);
        Assert.Contains("button Warrior \"Warrior\"", screen);
        Assert.Contains("button Building \"Building\"", screen);
        int archer = screen.IndexOf("button Archer \"Archer\"");
        Assert.Equal("text WoodCostValue \"10\"", screen[archer + 2]);
        // The Archer icon is drawn at half alpha while its button is still listed.
        Assert.Equal(0.5f, Utils.FindGameObject(Find("Archer"), "Icon").GetComponent<Image>().color.a);
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void FreeBuildLocksInfinitePeacefulAndHard()
    {
        Game.Start();
        Game.Click("Start");
        Player.Run(1f);
        // The hard-difficulty toggle can't be used before any mode is picked.
        Assert.False(Find("ToggleHard").GetComponent<Toggle>().interactable);

        Game.Click("Infinite");
        Player.Run(1f);
        Assert.True(Game.Shows("GetFullVersionPopup"));
        Game.Click("CloseGetFullVersionPopup");
        Game.Click("Start");
        Player.Run(1f);
        Game.Click("Peaceful");
        Player.Run(1f);

        Assert.True(Game.Shows("GetFullVersionPopup"));
        // After the refused Peaceful click the game is still in the main menu, with no active game
        // and no player entity.
        Assert.True(Context.Me.GameplayManager.IsGameInMainMenu());
        Assert.False(Context.Me.IsGameActive);
        Assert.Null(Context.Me.PlayerManager.Player);
    }

    [Fact]
    public void StartWithASaveAsksBeforeOverwriting()
    {
        Game.StartNewGame();
        // Broadcasting OnApplicationQuit writes a save, so the restart below begins with one on
        // disk.
        Player.SendMessageToAll("OnApplicationQuit");
        Game.Start(false);

        Game.Click("Start");
        Player.Run(1f);
        Assert.True(Game.Shows("OverwriteGamePopup"));
        Assert.False(Game.Shows("NewGamePopup"));
        Game.Click("CancelNewGame");
        Player.Run(1f);
        Assert.False(Game.Shows("OverwriteGamePopup"));

        Game.Click("Start");
        Player.Run(1f);
        Game.Click("YesNewGame");
        Player.Run(1f);
        Assert.True(Game.Shows("NewGamePopup"));
        Assert.False(Game.Shows("OverwriteGamePopup"));
    }
}
