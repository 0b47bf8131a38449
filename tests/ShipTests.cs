/*
 * Checks building the ship from gifts of food, wood and stone. Each click moves 5 of one resource
 * onto the ship, parts appear as the totals grow, and paying the whole cost wins the game.
 * PartsShown counts how many of the five named ship parts are active in the scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShipTests
{
    static readonly string[] Parts = { "Ship", "Ship2", "Ship3", "Ship4", "Ship5" };

    static int PartsShown()
    {
        return Player.AllSceneObjects().Count(o => Parts.Contains(o.name) && o.activeSelf);
    }

    static void OpenShipPopup()
    {
        Game.Click("ShipProgressBarButton");
        Player.Run(0.5f);
        Assert.True(Game.Shows("ShipBuildPopup"));
    }

    [Fact]
    public void GivingTheWholeCostBuildsTheShipToVictory()
    {
        Game.StartNewGame(50);
        OpenShipPopup();
        Game.Click("ShipWood");
        // One wood gift is 5 wood, so stock falls from 50 to 45 and the ship shows 5/50.
        Assert.Equal("5/50", Game.Text("ShipWoodText"));
        Assert.Equal(45, Context.Me.ResourceManager.ResourceWood);

        int shown = 0;
        // With the first wood click, nine rounds of all three gifts plus a last round without wood
        // make 10 clicks of each. That is 50 food, 50 wood and 50 stone.
        for (int i = 0; i < 10; i++)
        {
            foreach (string button in i < 9 ? new[] { "ShipFood", "ShipWood", "ShipStone" } : new[] { "ShipFood", "ShipStone" })
            {
                Game.Click(button);
                int now = PartsShown();
                // A single gift shows at most one new part and never hides one.
                Assert.InRange(now - shown, 0, 1);
                shown = now;
            }
        }
        Player.Run(2f);

        Assert.Equal(5, shown);
        Assert.False(Game.Shows("ShipBuildPopup"));
        Assert.True(Game.Shows("GameOverPopup"));
        Assert.Equal("Victory!", Game.Text("TitleText"));
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void AGiftWithoutTheResourceIsRefused()
    {
        Game.StartNewGame(50);
        Game.Click("Warrior");
        Game.Click("Warrior");
        Player.Run(0.5f);
        Assert.Equal(20, Context.Me.ResourceManager.ResourceFood);

        OpenShipPopup();
        // After two warriors, 20 food is four gifts. The fifth click is refused, leaving 20/50 and
        // no part shown.
        for (int i = 0; i < 5; i++)
        {
            Game.Click("ShipFood");
        }

        Assert.Equal("20/50", Game.Text("ShipFoodText"));
        Assert.Equal(0, Context.Me.ResourceManager.ResourceFood);
        Assert.Equal(0, PartsShown());
    }

    [Fact]
    public void AContinuedShipShowsEveryPartBuiltSoFar()
    {
        Game.StartNewGame(50);
        OpenShipPopup();
        for (int i = 0; i < 10; i++)
        {
            Game.Click("ShipFood");
            Game.Click("ShipWood");
        }
        Player.SendMessageToAll("OnApplicationQuit");
        Game.Start(false);
        Game.Click("ContinueGame");
        Player.Run(1f);
        if (Game.Shows("InfoPopup"))
        {
            Game.Click("Close");
            Player.Run(1f);
        }

        OpenShipPopup();
        for (int i = 0; i < 5; i++)
        {
            Game.Click("ShipStone");
        }

        Assert.Equal("25/50", Game.Text("ShipStoneText"));
        // Ten food and ten wood gifts before quitting plus five stone gifts after continuing make
        // 50, 50 and 25, with four parts shown.
        Assert.Equal(4, PartsShown());
    }
}
