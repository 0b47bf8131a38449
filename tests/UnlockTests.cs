/*
 * Checks the full-version purchase: an unpaid purchase leaves the game locked with no unlock flag
 * stored. A paid purchase unlocks it, and the unlock is still there after a restart.
 * BuyFullVersion opens the unlock popup from the main menu and presses its purchase button.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class UnlockTests
{
    static void BuyFullVersion()
    {
        Game.Click("UnlockFullVersionMainMenu");
        Player.Run(1f);
        Game.Click("UnlockFullVersionIAP");
        Player.Run(1f);
    }

    [Fact]
    public void AnUnpaidPurchaseIsRefusedAndKeepsTheModesLocked()
    {
        Game.Start();
        BuyFullVersion();

        Assert.False(DebugEngine.Instance.IsUnlockedVersion());
        Assert.False(ES2.Exists(Utils.GetUnlockFreeVersionTag("pref_is_done")));
        Game.Click("UnlockFullVersionMainMenu");
        Player.Run(1f);
        // The purchase button still offers the unlock after the refused attempt.
        Assert.Contains("button UnlockFullVersionIAP \"unlock \"", Game.Screen());

        Game.Click("CloseGetFullVersionPopup");
        Player.Run(1f);
        Game.Click("Start");
        Player.Run(1f);
        Game.Click("Infinite");
        Player.Run(1f);
        Assert.True(Game.Shows("GetFullVersionPopup"));
        Assert.False(Context.Me.GameplayManager.HasGameStarted());
    }

    [Fact]
    public void APaidPurchaseUnlocksTheModesForGood()
    {
        Game.Start();
        // Marked paid before buying, and the finally block calls StandInStore.Reset even if the
        // assert inside fails.
        StandInStore.MarkPaid(PurchaserIAP.kProductIdUnlockFullGame);
        try
        {
            BuyFullVersion();
            Assert.True(DebugEngine.Instance.IsUnlockedVersion());
        }
        finally
        {
            StandInStore.Reset();
        }

        // The restart must read the stored unlock back: the main-menu unlock button is gone and
        // the Infinite mode starts.
        Game.Start(false);
        Assert.True(DebugEngine.Instance.IsUnlockedVersion());
        Assert.False(Game.Shows("UnlockFullVersionMainMenu"));
        Game.Click("Start");
        Player.Run(1f);
        Assert.False(Game.Shows("BuyFullVersionText"));
        Game.Click("Infinite");
        Player.Run(3f);
        Assert.True(Context.Me.GameplayManager.IsGameModeInfiniteDays());
        Assert.Empty(Game.Errors());
    }
}
