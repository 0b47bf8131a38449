/*
 * Wraps iCloud key-value storage, iCloud game saves and Game Center behind one object. The
 * constructor only subscribes to iCloud initialization; Game Center starts lazily, from
 * LoginToGameCenter, ShowLeaderBoard or ShowAchievements. The ready flags gate most operations, so
 * calls made before initialization succeeds return without doing anything. A leaderboard or
 * achievements request made before authentication is remembered in a flag and replayed by
 * OnAuthFinished once authentication succeeds.
 */
using System;
using SA.Common.Models;
using UnityEngine;
using SA.Common.Data;
using SA.Common.Pattern;

public class iOSManagers
{
    public iOSManagers()
    {
        InitiCloud();
    }

    /// <summary>
    /// Always shows the in-game rate box, and also sends the player to the store rating page when
    /// the debug setting asks for it.
    /// </summary>
    public void OpenRatingPage()
    {
        PaperPlaneTools.RateBox.Instance.Show();

        if ( DebugEngine.Instance.rateButtonRedirectToAppStorePage )
            IOSNativeUtility.RedirectToAppStoreRatingPage();
    }

    public bool IsATestflightBuild()
    {
        return false;
    }

    #region iCloud
    /// <summary>
    /// Set to true only by OnCloudInitAction on success; it gates every iCloud key-value and
    /// game-save call except Fetch.
    /// </summary>
    bool IsiCloudReady { get; set; }
    #endregion

    #region GameCenter
    bool IsGameCenterReady { get; set; }
    /// <summary>
    /// Once set, LoginToGameCenter stops starting initialization, while ShowLeaderBoard and
    /// ShowAchievements still call InitGameCenter; nothing in this class clears it.
    /// </summary>
    bool HasGameCenterAuthFailed { get; set; }
    /// <summary>
    /// Pending-request flags: set when a show call arrives before Game Center is ready, acted on in
    /// OnAuthFinished, and cleared in the matching show method's finally block.
    /// </summary>
    bool IsLeaderboardRequested { get; set; }
    bool IsAchievementRequested { get; set; }
    #endregion

    #region ICloud

    void InitiCloud()
    {
        IsiCloudReady = false;

        try
        {
            // Any exception here is only logged, which leaves IsiCloudReady false so every gated
            // iCloud call keeps returning early.
            iCloudManager.OnCloudInitAction += OnCloudInitAction;
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("Error initializing iCloud: {0}", e.Message);
        }
    }

    void OnCloudInitAction(Result result)
    {
        if (result.IsSucceeded)
        {
            IsiCloudReady = true;
            // The game-save result handlers are attached only after a successful init, so save and
            // fetch results before that are not logged by this class.
            ISN_GameSaves.ActionGameSaved += HandleActionGameSaved;
            ISN_GameSaves.ActionSavesFetched += HandleActionSavesFetched;
            Debug.LogFormat("iCloud initialization Success!");
        }
        else
        {
            Debug.LogWarningFormat("iCloud initialization failed!");
        }
    }

    public void SyncHighScoreiCloud()
    {
        if (!IsiCloudReady)
            return;

        try
        {
            // The handler is attached before the request so that a reply is caught; it detaches
            // itself on the first data it receives, giving one response per sync call.
            iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
            Singleton<iCloudManager>.Instance.requestDataForKey("hop_HighScore");
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("Error saving score to iCloud: {0}", e.Message);
        }
    }


    void OnCloudDataReceivedAction(iCloudData data)
    {
        try
        {
            // Unsubscribing first, even for empty data or another key, keeps repeated
            // SyncHighScoreiCloud calls from stacking handlers.
            iCloudManager.OnCloudDataReceivedAction -= OnCloudDataReceivedAction;

            if (!data.IsEmpty)
            {
                if (data.key == "hop_HighScore")
                {
                    // The score is stored as a float and truncated here, e.g. 12.9 becomes 12;
                    // zero or negative cloud values stop processing.
                    int cloudHighScore = (int)data.floatValue;
                    if (cloudHighScore <= 0)
                        return;

                    int localHighScore = 0;

                    // A higher cloud score is only logged, a lower one sends the local value back
                    // through SubmitScoreToiCloud, and equal scores do nothing.
                    if (cloudHighScore > localHighScore)
                    {
                        Debug.LogFormat("Updating local pref with iCloud's high score: {0}", cloudHighScore);
                    }
                    else if (cloudHighScore < localHighScore)
                    {
                        SubmitScoreToiCloud(localHighScore);
                        Debug.LogFormat("Submitting high score to iCloud: {0}", localHighScore);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("Error retrieving score from iCloud: {0}", e.Message);
        }
    }


    void SubmitScoreToiCloud(int score)
    {
        if (!IsiCloudReady)
            return;

        try
        {
            Singleton<iCloudManager>.Instance.setFloat("hop_HighScore", score);
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("Error saving score to iCloud: {0}", e.Message);
        }
    }

    #endregion

    #region GameCenter

    void InitGameCenter()
    {
        IsGameCenterReady = false;

        try
        {
            // Removing before adding keeps a single subscription, since every early show request
            // calls InitGameCenter again.
            GameCenterManager.OnAuthFinished -= OnAuthFinished;
            GameCenterManager.OnAuthFinished += OnAuthFinished;
            GameCenterManager.Init();
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("Error initializing game center: {0}", e.Message);
        }
    }

    void OnAuthFinished(Result res)
    {
        Context.Log("Auth finished");
		if (res.IsSucceeded)
		{
            IsGameCenterReady = true;
            Context.Log("Game Center ready");

            // Only one pending request is replayed; if both are set the leaderboard wins and
            // IsAchievementRequested stays set until ShowAchievements runs.
            if (IsLeaderboardRequested)
                ShowLeaderBoard();
            else if (IsAchievementRequested)
                ShowAchievements();

            Debug.LogFormat("Player authenticated. Id: {0}, Alias: {1}", GameCenterManager.Player.Id, GameCenterManager.Player.Alias);
        }
        else
        {
            Debug.LogWarning("Game Center: Player authentication failed/canceled.");
            // Failure leaves the pending-request flags as they were.
            HasGameCenterAuthFailed = true;
        }
            
    }

    /// <summary>
    /// Returns the player's all-time score from the friends collection, truncated to int, or -1
    /// when Game Center is not ready, no score exists or the lookup throws.
    /// </summary>
    private int GetRemoteScore(string leaderBoardId)
    {
        GK_Score remoteScore = null;

        try
        {
            if (IsGameCenterReady)
                remoteScore = GameCenterManager.GetLeaderboard(leaderBoardId).GetCurrentPlayerScore(GK_TimeSpan.ALL_TIME, GK_CollectionType.FRIENDS);
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("Error getting leaderboard score from game center: {0}", e.Message);
        }
        return (remoteScore != null) ? (int)remoteScore.LongScore : -1;
    }

    public void LoginToGameCenter()
    {
        Context.Log("Login to Game center called");

        try
        {
            // Initialization is skipped when Game Center is ready, when the library already
            // reports the player as authenticated, or after one failed authentication.
            if (!IsGameCenterReady && !GameCenterManager.IsPlayerAuthenticated && !HasGameCenterAuthFailed)
            {
                InitGameCenter();
                Context.Log("LoginToGameCenter: Init game center");
            }
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("Error logging on to game center: {0}", e.Message);
        }
    }

    public void ShowLeaderBoard()
    {
        // When not ready, the request is remembered and initialization started; OnAuthFinished
        // calls this method again after success.
        if (!IsGameCenterReady)
        {
            IsLeaderboardRequested = true;
            InitGameCenter();
            return;
        }
        
        try
        {
            // During active gameplay the leaderboard is not shown, and the finally block still
            // clears the flag, so that request is dropped rather than deferred.
            if ( ! Context.Me.IsGameplayActive() )
                GameCenterManager.ShowLeaderboard("vikingvillage.leaderboard.infinite.days");
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("Error showing game center leaderboard: {0}", e.Message);
        }
        finally
        {
            IsLeaderboardRequested = false;
        }

    }

    //Submit to global leaderboard
    public void SubmitScoreToLeaderboard(int newScore, string leaderBoardId)
    {
        // Scores reported before Game Center is ready are dropped, not queued.
        if (!IsGameCenterReady)
            return;

        try
        {
            GameCenterManager.ReportScore(newScore, leaderBoardId);
            Context.Log(string.Format("Score reported to leaderboard ({0}): {1}", leaderBoardId, newScore));
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("Error reporting game center score: {0}, to leaderboard: {1}", e.Message, leaderBoardId);
        }
    }


    public void RegisterAchievement(String achievementId)
    {
        // This call has no exception handling, so a library exception reaches the caller.
        if (IsGameCenterReady)
            GameCenterManager.RegisterAchievement(achievementId);
    }


    public void ShowAchievements()
    {
        if (!IsGameCenterReady)
        {
            IsAchievementRequested = true;
            InitGameCenter();
            return;
        }

        try
        {
            if (!Context.Me.IsGameplayActive())
                GameCenterManager.ShowAchievements();
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("Error showing game center achievements popup: {0}", e.Message);
        }
        finally
        {
            IsAchievementRequested = false;
        }

    }

    public void SubmitAchievement(float percent, string achievementId)
    {
        if (!IsGameCenterReady)
            return;

        try
        {
            GameCenterManager.SubmitAchievement(percent, achievementId, true);
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("Error reporting game center achievement percent: {0}, for achievement: {1}", e.Message, achievementId);
        }
    }
    #endregion

    #region GameSaves
    public void SaveGameiCloud(byte[] data, string filename)
    {
        if (!IsiCloudReady)
            return;

        // The outcome arrives through HandleActionGameSaved.
        ISN_GameSaves.Instance.SaveGame(data, filename);
    }

    public void Fetch()
    {
        // Not gated by IsiCloudReady; the result is logged only if a successful iCloud init
        // attached the handlers.
        ISN_GameSaves.Instance.FetchSavedGames();
    }

    void HandleActionSavesFetched(GK_FetchResult res)
    {
        if (res.IsSucceeded)
        {
            Debug.Log(res.SavedGames.Count + " saves loaded");
        }
        else
        {
            Debug.Log("Failed: " + res.Error.Message);
        }
    }

    public void LoadGameiCloud(GK_SavedGame save)
    {
        if(!IsiCloudReady)
            return;

        // Remove-then-add keeps one handler on this save object across repeated loads.
        save.ActionDataLoaded -= HandleActionDataLoaded;
        save.ActionDataLoaded += HandleActionDataLoaded;
        save.LoadData();
    }

    void HandleActionDataLoaded(GK_SaveDataLoaded res)
    {
        if (res.IsSucceeded)
        {
            Debug.Log("Data loaded. data Length: " + res.SavedGame.Data.Length);
			// The loaded bytes and save id are handed on through the event; this class keeps no
			// copy of them.
			Context.Me.EventManager.SendEvent(EventId.GameLoadedFromiCloud, res.SavedGame.Data, res.SavedGame.Id);
        }
        else
        {
            Debug.Log("Failed: " + res.Error.Message);
        }
    }
    #endregion

    void HandleActionGameSaved(GK_SaveResult res)
    {
        if (res.IsSucceeded)
        {
            Debug.Log("Saved");
        }
        else
        {
            Debug.Log("Failed: " + res.Error.Message);
        }
    }
}
