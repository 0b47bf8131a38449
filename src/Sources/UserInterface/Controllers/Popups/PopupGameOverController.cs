/*
 * Game-over popup: on a GameOver event it shows itself, sets a title from the win flag and game
 * mode, fills statistics from the stats manager and sends them as an analytics event. The rate
 * button starts hidden and appears, together with the rate box, only once the day count reaches a
 * configured threshold. Exit only sends a UI event.
 */
using UnityEngine;
using System.Collections.Generic;


public class PopupGameOverController : PopupControllerBase
{
    public override void Initialize()
    {
        base.Initialize();

        AddButtonHandler("Exit", OnGameExitClicked);
        AddButtonHandler("RateGame", OnRateGameClicked);
        // Hidden at start; only the GameOver handler shows it, and this class never hides it
        // again.
        ShowButton("RateGame", false);

        RegisterTextBox("TitleText");
        RegisterTextBox("DaysSurvivedText");
        RegisterTextBox("VillagersTrainedText");
        RegisterTextBox("WarriorsTrainedText");
        RegisterTextBox("EnemiesDefeatedText");
        RegisterTextBox("GameOverFoodText");
        RegisterTextBox("GameOverWoodText");
        RegisterTextBox("GameOverStoneText");
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.GameOver);
    }

    private void OnRateGameClicked()
    {
        Engine.Instance.ManageriOS.OpenRatingPage();
    }

    string GetTitleText(bool friendlyTeamWon)
    {
        string s = string.Empty;

        // Fixed-days mode reports Victory or Defeat from the flag; every other mode shows Game
        // Over.
        if (Context.Me.GameplayManager.IsGameModeFixedDays())
        {
            s = !friendlyTeamWon ? "Defeat" : "Victory!";
        }
        else
        {
            s = "Game Over";
        }

        return s;
    }
    
    public override void OnEvent(EventId eventId, GameEvent args)
    {
        base.OnEvent(eventId, args);

        switch (eventId)
        {
            case EventId.GameOver:
                {

                    // With a threshold of 3 days, a game ending on day 5 shows the button and the
                    // rate box; one ending on day 2 shows neither.
                    if (Context.Me.GameplayManager.Days >= DebugEngine.Instance.daysAfterRateGameButtonShown)
                    {
                        ShowButton("RateGame", true);
                        PaperPlaneTools.RateBox.Instance.Show();
                    }

                    Show(true);
                    // The event's BoolValue carries whether the friendly team won.
                    bool friendlyTeamWon = args.BoolValue;

                    textBoxDictionary["TitleText"].text = string.Format("{0}", GetTitleText(friendlyTeamWon));
                    FillStats(friendlyTeamWon);
                }

                break;
        }

    }

    private void FillStats(bool friendlyTeamWon)
    {
        // The days text comes from the stats manager, not from GameplayManager.Days used for the
        // rate threshold.
        int days = Context.Me.StatsManager.GetCurrentStat("stat_daysSurvived");
        SetText("DaysSurvivedText", days.ToString());


        int villagersTrained = Context.Me.StatsManager.GetCurrentStat("stat_villagersTrained");
        SetText("VillagersTrainedText", villagersTrained.ToString());

        int warriorsTrained = Context.Me.StatsManager.GetCurrentStat("stat_warriorsTrained");
        SetText("WarriorsTrainedText", warriorsTrained.ToString());

        int enemiesKilled = Context.Me.StatsManager.GetCurrentStat("stat_enemiesDefeated");
        SetText("EnemiesDefeatedText", enemiesKilled.ToString());

        int foodCollected = Context.Me.StatsManager.GetCurrentStat("stat_resFoodCollected");
        SetText("GameOverFoodText", foodCollected.ToString());

        int woodCollected = Context.Me.StatsManager.GetCurrentStat("stat_resWoodCollected");
        SetText("GameOverWoodText", woodCollected.ToString());

        int stoneCollected = Context.Me.StatsManager.GetCurrentStat("stat_resStoneCollected");
        SetText("GameOverStoneText", stoneCollected.ToString());

        // Analytics
        string eventName = "gameOverPopup";
        // The payload carries the victory flag and six of the stats; days survived is not
        // included.
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("victory", friendlyTeamWon);
        dictionary.Add("numVillagersTrained", villagersTrained);
        dictionary.Add("numWarriorsTrained", warriorsTrained);
        dictionary.Add("numEnemiesDefeated", enemiesKilled);
        dictionary.Add("resFoodCollected", foodCollected);
        dictionary.Add("resWoodCollected", woodCollected);
        dictionary.Add("resStoneCollected", stoneCollected);
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, dictionary);
    }

    private void OnGameExitClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIGameExitClicked);

    }
}
