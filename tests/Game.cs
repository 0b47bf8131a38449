using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, with a fresh save folder and a fixed seed, and keeps its log.
public static class Game
{
    public static readonly List<string> Log = new List<string>();

    static Game()
    {
        // Log lines are kept here as "type: message" and searched by Errors.
        Player.EchoLog = false;
        Player.LogMessage += (type, message) => Log.Add(type + ": " + message);
    }

    public static string NewDataFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "vv-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // A new folder for each game, so no save, option or stat from another test is found.
        Environment.SetEnvironmentVariable("VIKING_VILLAGE_DATA", folder);
        return folder;
    }

    // Boots from Loader up to the start menu; keeps the save folder unless fresh is asked.
    public static void Start(bool freshData = true)
    {
        if (freshData)
        {
            NewDataFolder();
        }
        Log.Clear();
        Player.Boot("Loader", 1);
        Player.Run(8f);
    }

    // A new fixed-days game on Normal, with the info popup closed; optionally other starting resources.
    public static void StartNewGame(int startingResources = 0)
    {
        Start();
        if (startingResources > 0)
        {
            // Set before Start is clicked, and Initialize rereads them, so the new game begins
            // with these amounts.
            DebugEngine.Instance.resourceFood = DebugEngine.Instance.resourceWood = DebugEngine.Instance.resourceGold = startingResources;
            Context.Me.ResourceManager.Initialize();
        }
        Click("Start");
        Player.Run(1f);
        Click("FixedDays");
        Player.Run(3f);
        // The info popup does not always show, so Close is clicked only when it does.
        if (Shows("InfoPopup"))
        {
            Click("Close");
            Player.Run(1f);
        }
    }

    // Shows the empty sites with the Building button and closes the build popup it opens, so that a site can be tapped.
    public static void ShowBuildingSites()
    {
        Click("Building");
        Player.Run(0.5f);
        Click("Cancel");
        Player.Run(0.5f);
    }

    public static void Click(string name)
    {
        Assert.True(Player.Click(name), "nothing clickable named " + name);
    }

    public static List<string> Screen()
    {
        return Player.ScreenLines();
    }

    public static bool Shows(string name)
    {
        GameObject go = Player.AllSceneObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        return go != null;
    }

    public static string Text(string name)
    {
        // Inactive objects count too; with no such Text object, First throws.
        GameObject go = Player.AllSceneObjects().First(o => o.name == name && o.GetComponent<UnityEngine.UI.Text>() != null);
        return go.GetComponent<UnityEngine.UI.Text>().text;
    }

    // The active friendly entities of that type, oldest first.
    public static Entity[] Friendly(string typeId)
    {
        return Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList.Where(e => e.TypeId == typeId && e.GO.activeInHierarchy).ToArray();
    }

    public static void RunUntil(Func<bool> done, float maxSeconds)
    {
        // Checks every 0.1 s of play, so 15 s allows at most 150 runs.
        for (float t = 0f; t < maxSeconds && !done(); t += 0.1f)
        {
            Player.Run(0.1f);
        }
        Assert.True(done(), "still waiting after " + maxSeconds + " s");
    }

    public static IEnumerable<string> Errors()
    {
        // Matches the type prefix, so both error and exception log lines fail a test.
        return Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception"));
    }
}
