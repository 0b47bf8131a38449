/*
 * Registers three days-survived achievements with the iOS manager at startup. It then listens for
 * DaysSurvivedChanged events and reports progress toward one of them, but only while the game mode
 * has a fixed number of days.
 */
using UnityEngine;

public class AchievementsManager : ManagerBase {
    public AchievementsManager() {

    }
    public override void Initialize() {
        Engine.Instance.ManageriOS.RegisterAchievement("vikingvillage.achievement.survived.days.1");
        Engine.Instance.ManageriOS.RegisterAchievement("vikingvillage.achievement.survived.days.5");
        Engine.Instance.ManageriOS.RegisterAchievement("vikingvillage.achievement.survived.days.10");
    }

    public override void RegisterEvents() {
        ObserveEvent(EventId.DaysSurvivedChanged);
    }

    public override void OnEvent(EventId eventId, GameEvent args) {
        if (eventId == EventId.DaysSurvivedChanged) {
            HandleDaysSurvivedAchievements(args.IntValue);
        }
    }

    /// <summary>
    /// Picks one achievement by day count. Day 1 completes the 1-day one at 100. Days up to 5
    /// report to the 5-day one, so day 3 gives 3/5*100 = 60. Days 6 to 10 report to the 10-day one,
    /// so day 7 gives 70. Past 10 nothing is sent.
    /// </summary>
    private void HandleDaysSurvivedAchievements(int daysSurvived) {
        if (!Context.Me.GameplayManager.IsGameModeFixedDays()) {
            return;
        }

        float progress = 0f;
        if (daysSurvived == 1) {
            Engine.Instance.ManageriOS.SubmitAchievement(100f, "vikingvillage.achievement.survived.days.1");
        }
        else if (daysSurvived <= 5) {
            progress = daysSurvived / 5f * 100f;
            Engine.Instance.ManageriOS.SubmitAchievement(progress, "vikingvillage.achievement.survived.days.5");
        }
        else if (daysSurvived <= 10) {
            progress = daysSurvived / 10f * 100f;
            Engine.Instance.ManageriOS.SubmitAchievement(progress, "vikingvillage.achievement.survived.days.10");
        }
    }
}
