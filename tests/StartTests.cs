/*
 * Checks that a fresh start shows the start menu with Start, Options, quit and unlock buttons, no
 * ContinueGame button, and no logged errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void GameStartsUpToTheStartMenu()
    {
        Game.Start();

        var screen = Game.Screen();
        Assert.Contains("button Start \"Start\"", screen);
        Assert.Contains(screen, l => l.StartsWith("button Options "));
        Assert.Contains(screen, l => l.StartsWith("button QuitGame "));
        Assert.Contains(screen, l => l.StartsWith("button UnlockFullVersionMainMenu "));
        Assert.DoesNotContain(screen, l => l.StartsWith("button ContinueGame "));
        Assert.Empty(Game.Errors());
    }
}
