/*
 * Drives a new game through the build popup, using its Building, House, Cancel and Barracks
 * buttons and taps on world points, then checks which friendly buildings stand at given ground
 * points. BuildingAt is the shared lookup: it matches type id, activity and x, z within 0.1, so a
 * building site and the building that replaces it at the same spot are told apart by type id
 * alone. Each test starts its own game, and Player.Run lets the popup and construction play out
 * between clicks.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildingTests
{
    // The friendly building of the given type standing at the ground point (x, 0, z), or null.
    static Entity BuildingAt(string typeId, float x, float z)
    {
        // Only x and z are compared, each within 0.1, so height never matters; FirstOrDefault
        // gives null when nothing matches, and the Assert.Null checks rely on that.
        return Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList.FirstOrDefault(e =>
            e.TypeId == typeId && e.IsActive && Mathf.Abs(e.Position.x - x) < 0.1f && Mathf.Abs(e.Position.z - z) < 0.1f);
    }

    [Fact]
    public void BuildingButtonThenHouseBuildsOnTheNearestSite()
    {
        Game.StartNewGame();
        var resources = Context.Me.ResourceManager;
        Assert.Null(BuildingAt("bldBuildingSite", -11f, 0f));

        Game.Click("Building");
        Player.Run(0.5f);
        Assert.True(Game.Shows("BuildPopup"));
        Game.Click("House");
        Player.Run(2f);

        Assert.False(Game.Shows("BuildPopup"));
        // The test expects the house on the site at (-6, 0), with no site left showing there or at
        // (-11, 0) until the Building button is clicked again.
        Assert.NotNull(BuildingAt("bldHouse", -6f, 0f));
        Assert.Null(BuildingAt("bldBuildingSite", -6f, 0f));
        Assert.Null(BuildingAt("bldBuildingSite", -11f, 0f));
        Game.Click("Building");
        Player.Run(0.5f);
        Assert.NotNull(BuildingAt("bldBuildingSite", -11f, 0f));
        Assert.Equal(new[] { 30, 20, 25 }, new[] { resources.ResourceFood, resources.ResourceWood, resources.ResourceGold });
        Assert.Equal(5, Context.Me.PopulationManager.PopulationMax);
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void TappedSiteBuildsNothingUnaffordable()
    {
        Game.StartNewGame();
        var resources = Context.Me.ResourceManager;

        // A tap given to Player.TapWorld lands on the world, not the UI, so the site at (6, 0)
        // opens the popup here without a Building click first.
        Player.TapWorld(6f, 0f);
        Player.Run(0.5f);
        Assert.True(Game.Shows("BuildPopup"));
        Game.Click("Cancel");
        Player.Run(0.5f);
        Assert.False(Game.Shows("BuildPopup"));

        Player.TapWorld(6f, 0f);
        Player.Run(0.5f);
        Game.Click("Barracks");
        Player.Run(2f);
        Assert.NotNull(BuildingAt("bldBarracks", 6f, 0f));

        // The sites are shown again first, so that the site at (0, 6) can be tapped.
        Game.ShowBuildingSites();
        Player.TapWorld(0f, 6f);
        Player.Run(0.5f);
        Game.Click("ArcherTower");
        Player.Run(2f);

        // No archer tower may stand at (0, 6) after the Barracks was paid for; the site stays, and
        // the test checks the resulting totals and the wood notice.
        Assert.Null(BuildingAt("bldArcherTower", 0f, 6f));
        Game.Click("Building");
        Player.Run(0.5f);
        Assert.NotNull(BuildingAt("bldBuildingSite", 0f, 6f));
        Assert.Equal(new[] { 30, 10, 20 }, new[] { resources.ResourceFood, resources.ResourceWood, resources.ResourceGold });
        Assert.Equal("Need 20 Wood!", Game.Text("NotificationText"));
    }

    [Fact]
    public void DestroyedBuildingFreesItsSite()
    {
        Game.StartNewGame();
        Game.Click("Building");
        Player.Run(0.5f);
        Game.Click("House");
        Player.Run(2f);

        // The house dies through its health component, and the test expects that to free the site
        // at (-6, 0) and leave the population max at 2.
        BuildingAt("bldHouse", -6f, 0f).Get<HealthComponent>().Die();
        Player.Run(2f);
        Game.ShowBuildingSites();

        Assert.NotNull(BuildingAt("bldBuildingSite", -6f, 0f));
        Assert.Null(BuildingAt("bldBuildingSite", -11f, 0f));
        Assert.Equal(2, Context.Me.PopulationManager.PopulationMax);
        Player.TapWorld(-6f, 0f);
        Player.Run(0.5f);
        Assert.True(Game.Shows("BuildPopup"));
        // A tap on another world point is expected to close the popup and hide the site again.
        Player.TapWorld(-3f, 3f);
        Player.Run(0.5f);
        Assert.False(Game.Shows("BuildPopup"));
        Assert.Null(BuildingAt("bldBuildingSite", -6f, 0f));
    }
}
