// Stand-in for Stan's Assets iCloud and game saves (iCloudManager, iCloudData, ISN_GameSaves, GK_SavedGame, IOSNativeUtility): iCloud init fails, requests come back empty or failed.
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

public class iCloudData
{
    internal iCloudData(string key) { this.key = key; }
    public string key { get; private set; }
    public bool IsEmpty { get { return true; } }
    public float floatValue { get { return 0f; } }
}

public class iCloudManager : Singleton<iCloudManager>
{
    static Action<Result> onCloudInit;
    public static event Action<iCloudData> OnCloudDataReceivedAction;

    static iCloudManager() { UnityEngine.Player.WorldReset += () => { onCloudInit = null; OnCloudDataReceivedAction = null; }; }

    // iCloud has already finished initialising, without success: a new subscriber hears the failure at once.
    public static event Action<Result> OnCloudInitAction
    {
        add
        {
            onCloudInit += value;
            if (value != null) value(new Result(Result.Unavailable("iCloud")));
        }
        remove { onCloudInit -= value; }
    }

    public void requestDataForKey(string key)
    {
        Debug.Log("iCloudManager: iCloud is not available, no data for '" + key + "'");
        Action<iCloudData> handler = OnCloudDataReceivedAction;
        if (handler != null) handler(new iCloudData(key));
    }

    /// <summary>
    /// The value is thrown away in this stub, so a later requestDataForKey for the same key still
    /// yields IsEmpty and a floatValue of 0.
    /// </summary>
    public void setFloat(string key, float val) { Debug.Log("iCloudManager: iCloud is not available, '" + key + "' not stored"); }
}

public class GK_SaveResult : Result
{
    internal GK_SaveResult(Error error) : base(error) { }
}

public class GK_FetchResult : Result
{
    internal GK_FetchResult(Error error) : base(error) { SavedGames = new List<GK_SavedGame>(); }
    public List<GK_SavedGame> SavedGames { get; private set; }
}

public class GK_SaveDataLoaded : Result
{
    internal GK_SaveDataLoaded(GK_SavedGame save, Error error) : base(error) { SavedGame = save; }
    public GK_SavedGame SavedGame { get; private set; }
}

public class GK_SavedGame
{
    /// <summary>
    /// Data stays empty in this stub, and LoadData only reports failure, so no save bytes are ever
    /// delivered.
    /// </summary>
    internal GK_SavedGame(string id) { Id = id; Data = new byte[0]; }
    public string Id { get; private set; }
    public byte[] Data { get; private set; }
    public event Action<GK_SaveDataLoaded> ActionDataLoaded;

    public void LoadData()
    {
        Action<GK_SaveDataLoaded> handler = ActionDataLoaded;
        if (handler != null) handler(new GK_SaveDataLoaded(this, Result.Unavailable("iCloud")));
    }
}

public class ISN_GameSaves : Singleton<ISN_GameSaves>
{
    public static event Action<GK_SaveResult> ActionGameSaved;
    public static event Action<GK_FetchResult> ActionSavesFetched;

    static ISN_GameSaves() { UnityEngine.Player.WorldReset += () => { ActionGameSaved = null; ActionSavesFetched = null; }; }

    public void SaveGame(byte[] data, string name)
    {
        Debug.Log("ISN_GameSaves: iCloud is not available, '" + name + "' not saved");
        Action<GK_SaveResult> handler = ActionGameSaved;
        if (handler != null) handler(new GK_SaveResult(Result.Unavailable("iCloud")));
    }

    public void FetchSavedGames()
    {
        Action<GK_FetchResult> handler = ActionSavesFetched;
        if (handler != null) handler(new GK_FetchResult(Result.Unavailable("iCloud")));
    }
}

public class IOSNativeUtility : Singleton<IOSNativeUtility>
{
    public static void RedirectToAppStoreRatingPage() { Debug.Log("IOSNativeUtility: would open the App Store rating page"); }
}
