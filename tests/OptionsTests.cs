/*
 * Checks that option toggles outlast a restart, and that the tutorial moves through its steps. The
 * tutorial test also checks that the current step is kept when the game is left and continued.
 * Each restart uses Game.Start(false) after an earlier Game.Start.
 */
using UnityEngine;
using Xunit;

public class OptionsTests
{
    [Fact]
    public void SettingsAreKeptAcrossRuns()
    {
        Game.Start();
        Game.Click("Options");
        Game.Click("Music");
        Game.Click("TutorialTips");

        // Restarting with false keeps what the clicks above stored, and the asserts below read
        // back the music and tutorial settings.
        Game.Start(false);
        Game.Click("Options");
        Player.Run(1f);
        Assert.Contains("button Music \"music: off\"", Game.Screen());
        Assert.Contains("button TutorialTips \"show tutorial: off\"", Game.Screen());
        Assert.False(Context.Me.FXManager.IsMusicOn);

        Game.Click("Exit");
        Game.Click("Start");
        Game.Click("FixedDays");
        Game.Click("Close");
        Player.Run(5f);
        // With tutorial tips off, the tutorial text is still empty five seconds into a fresh game.
        Assert.Equal("", Game.Text("TutorialText"));
    }

    [Fact]
    public void TheTutorialLeadsStepByStepAndItsStepIsSaved()
    {
        // the chief, spawned as the game starts, ends the warrior step at once
        Game.StartNewGame();
        Player.Run(1.5f);
        Assert.Equal("Click on an empty site and create a farm, tree or stone mine", Game.Text("TutorialText"));
        Assert.True(Game.Shows("TutorialSiteSelector"));

        Game.Click("Building");
        Game.Click("Farm");
        Player.Run(2.5f);
        Assert.StartsWith("Click the Villager button.", Game.Text("TutorialText"));

        Game.Click("Villager");
        Player.Run(2.5f);
        Assert.StartsWith("Click anywhere on the ground to move selected unit.", Game.Text("TutorialText"));

        // Leaves mid-tutorial for the main menu and continues. The next hint still being the
        // ground-move step shows the step was restored.
        Game.Click("PauseButton");
        Game.Click("Home");
        Game.Click("ContinueGame");
        Game.Click("Close");
        Player.Run(1f);
        Player.TapWorld(3f, -3f);
        Player.Run(2.5f);
        Assert.StartsWith("Click the camera icon", Game.Text("TutorialText"));

        // Toggled twice, into the third-person view and back, before the final hint appears.
        Game.Click("PlayerViewToggle");
        Player.Run(2.5f);
        Game.Click("PlayerViewToggle");
        Player.Run(2.5f);
        Assert.StartsWith("That's it!", Game.Text("TutorialText"));
    }
}
