// Stand-in for Stan's Assets Game Center (GameCenterManager, GK_*): never authenticated; login reports failure, showing and submitting are refused with a log line.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using UnityEngine;

public enum GK_TimeSpan { TODAY, WEEK, ALL_TIME }
public enum GK_CollectionType { GLOBAL, FRIENDS }

public class GK_Player
{
    public string Id { get; private set; }
    public string Alias { get; private set; }
}

public class GK_Score
{
    public long LongScore { get; private set; }
}

public class GK_Leaderboard
{
    internal GK_Leaderboard(string id) { Id = id; }
    public string Id { get; private set; }

    // No player is signed in, so there is no score to report.
    public GK_Score GetCurrentPlayerScore(GK_TimeSpan timeSpan, GK_CollectionType collection) { return null; }
}

public class GameCenterManager : MonoBehaviour
{
    public static event Action<Result> OnAuthFinished;

    /// <summary>
    /// Subscribers are dropped on every world reset in this stub.
    /// </summary>
    static GameCenterManager() { UnityEngine.Player.WorldReset += () => { OnAuthFinished = null; }; }

    public static bool IsPlayerAuthenticated { get { return false; } }
    public static GK_Player Player { get { return null; } }

    public static void Init()
    {
        Debug.Log("GameCenterManager: Game Center is not available, player not authenticated");
        Action<Result> handler = OnAuthFinished;
        // Each call fires OnAuthFinished at once with a failed Result, where the real plugin
        // answers later, after the Game Center sign-in.
        if (handler != null) handler(new Result(Result.Unavailable("Game Center")));
    }

    public static GK_Leaderboard GetLeaderboard(string id) { return new GK_Leaderboard(id); }

    public static void ShowLeaderboard(string leaderboardId) { Debug.Log("GameCenterManager: cannot show leaderboard '" + leaderboardId + "': not authenticated"); }
    public static void ShowAchievements() { Debug.Log("GameCenterManager: cannot show achievements: not authenticated"); }
    public static void ReportScore(long score, string leaderboardId, long context = 0) { Debug.Log("GameCenterManager: score " + score + " for '" + leaderboardId + "' refused: not authenticated"); }
    public static void RegisterAchievement(string achievementId) { Debug.Log("GameCenterManager: achievement '" + achievementId + "' not registered: not authenticated"); }
    public static void SubmitAchievement(float percent, string achievementId, bool isCompleteNotification) { Debug.Log("GameCenterManager: achievement '" + achievementId + "' " + percent + "% refused: not authenticated"); }
}
