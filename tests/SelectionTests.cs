/*
 * Checks tapping in the world: selecting and moving a unit, targeting an enemy, opening the build
 * popup on an empty site, and a tap that hits nothing. The third-person view and the special
 * attack are checked here too. TrainWarrior starts most tests; after it the chief is still
 * selected and one warrior exists. Player.TapWorld takes ground x and z, while Player.Tap takes
 * screen pixels.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SelectionTests
{
    // A new game with one warrior trained; returns the warrior.
    static Entity TrainWarrior()
    {
        Game.StartNewGame();
        Game.Click("Warrior");
        Player.Run(1f);
        // First throws if no warrior is on the friendly team after the second of play, so a failed
        // training stops the test here.
        return Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList.First(EntityUtils.IsWarrior);
    }

    static Entity Selected { get { return Context.Me.SelectionManager.SelectedEntity; } }

    /// <summary>
    /// Only x and z are compared, each within 0.3, so height is ignored.
    /// </summary>
    static bool Near(Vector3 a, float x, float z) { return Mathf.Abs(a.x - x) < 0.3f && Mathf.Abs(a.z - z) < 0.3f; }

    [Fact]
    public void TapSelectsTheWarriorAndTapOnTheGroundWalksItThere()
    {
        Entity warrior = TrainWarrior();
        // Training a unit doesn't move the selection onto it.
        Assert.NotEqual(warrior, Selected);

        Player.TapWorld(warrior.Position.x, warrior.Position.z);
        Assert.Equal(warrior, Selected);

        Player.TapWorld(8f, 8f);
        Player.Run(4f);
        Assert.True(Near(warrior.Position, 8f, 8f), "warrior at " + warrior.Position);
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void ThirdPersonViewMovesForwardAndTogglesBack()
    {
        TrainWarrior();
        Entity chief = Context.Me.PlayerManager.Player;
        Vector3 start = chief.Position;

        Game.Click("PlayerViewToggle");
        Assert.True(Context.Me.GameplayManager.IsThirdPersonView());
        Player.SetAxes(0f, 1f);
        Player.Run(2f);
        Player.SetAxes(0f, 0f);
        // The dot product with the chief's facing measures distance covered forward. It must
        // exceed 5 units after two seconds of the forward axis held.
        Assert.True(Vector3.Dot(chief.Position - start, chief.GO.transform.forward) > 5f, "moved to " + chief.Position);
        Assert.True(Vector3.Distance(Camera.main.transform.position, chief.Position) < 6f);

        Game.Click("PlayerViewToggle");
        Assert.True(Context.Me.GameplayManager.IsTopDownView());
        Assert.True(Camera.main.orthographic);
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void TapOnAnEnemyTargetsItAndTapOnTheGroundClearsTheTarget()
    {
        Entity warrior = TrainWarrior();
        Player.TapWorld(warrior.Position.x, warrior.Position.z);
        // With the warrior selected, a tap on this enemy sets the warrior's manual target, and the
        // selection stays on the warrior.
        Entity enemy = Context.Me.SpawnManager.SpawnEnemy("charEnemy", new Vector3(-8f, 0f, 8f));

        Player.TapWorld(enemy.Position.x, enemy.Position.z);
        TargetComponent target = warrior.Get<TargetComponent>();
        Assert.Equal(enemy, target.ManualTarget);
        Assert.Equal(warrior, Selected);

        Player.TapWorld(6f, 10f);
        // The ground tap clears the manual target and sets the manual destination in the same
        // step.
        Assert.Null(target.ManualTarget);
        Assert.True(Near(warrior.Get<MoveComponent>().ManualDestination, 6f, 10f));
        Assert.True(Game.Shows("SelectedGroundPos"));
    }

    [Fact]
    public void TapOnAnEmptySiteOpensTheBuildPopupAndTapOnTheGroundClosesIt()
    {
        TrainWarrior();
        Entity chief = Selected;

        Player.TapWorld(6f, 0f);
        Assert.True(Game.Shows("BuildPopup"));
        Assert.Equal(chief, Selected);

        Player.TapWorld(10f, 4f);
        Player.Run(0.5f);
        Assert.False(Game.Shows("BuildPopup"));
    }

    [Fact]
    public void TapThatHitsNothingDoesNothing()
    {
        Entity warrior = TrainWarrior();
        Player.TapWorld(warrior.Position.x, warrior.Position.z);
        Game.Click("PlayerViewToggle");
        Player.Run(2f);

        Player.Tap(640f, 710f); // the sky, in the third-person view
        // A tap that hits nothing keeps the selection and shows no ground marker.
        Assert.Equal(warrior, Selected);
        Assert.False(Game.Shows("SelectedGroundPos"));

        Player.Tap(640f, 250f); // the ground ahead
        Assert.True(Game.Shows("SelectedGroundPos"));
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void SpecialAttackHealsTheSelectedWarriorOnlyWithTheResources()
    {
        Entity warrior = TrainWarrior();
        Player.TapWorld(warrior.Position.x, warrior.Position.z);
        HealthComponent health = warrior.Get<HealthComponent>();
        health.TakeDamage(50f, null);
        ResourceManager resources = Context.Me.ResourceManager;

        Game.Click("SpecialAttackButton");
        Player.Run(1f);
        // The warrior starts at 120 health, so 50 damage leaves 70 and the attack heals 36, giving
        // 106. Gold ends at 20.
        Assert.Equal(70f + 36f, health.CurHealth);
        Assert.Equal(20, resources.ResourceGold);

        // Consuming 15 Stone takes ResourceGold from 20 to 5. The second click then heals nothing,
        // and health stays at 106.
        resources.TryConsumingResources(15, ResourceType.Stone);
        Game.Click("SpecialAttackButton");
        Player.Run(1f);
        Assert.Equal(106f, health.CurHealth);
        Assert.Equal(5, resources.ResourceGold);
    }
}
