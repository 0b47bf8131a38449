/*
 * Runs the game from standard input after booting the Loader scene. Each non-blank line that does
 * not start with # is echoed with a "> " prefix and then run as one command against Player.
 * Numbers are parsed the same way on every machine. A quit command, a quit asked for by the game,
 * or the end of input all broadcast OnApplicationQuit and return 0.
 */
using System;
using System.Globalization;
using UnityEngine;

// The player: starts the game from the scene Loader and reads one command a line.
public static class Program {
    public static int Main(string[] args) {
        Player.Boot("Loader");
        string line;
        while ((line = Console.ReadLine()) != null) {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            switch (words[0]) {
                case "wait":
                    Player.Run(Number(words[1]));
                    break;
                case "click":
                    // Substring(6) drops the leading "click " and keeps the rest of the trimmed
                    // line, spaces included, so "click Start Game" passes "Start Game".
                    Player.Click(line.Trim().Substring(6));
                    break;
                case "tap":
                    Player.Tap(Number(words[1]), Number(words[2]));
                    break;
                case "tapworld":
                    Player.TapWorld(Number(words[1]), Number(words[2]));
                    break;
                case "key":
                    // The parse ignores case, so "key space" and "key Space" both give
                    // KeyCode.Space.
                    Player.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    break;
                case "axis":
                    Player.SetAxes(Number(words[1]), Number(words[2]));
                    break;
                case "screen":
                    foreach (string shown in Player.ScreenLines()) {
                        Console.WriteLine(shown);
                    }
                    break;
                case "quit":
                    return Quit();
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
            // This is checked after every command, so a quit that the game itself requests ends
            // the loop before the next line is read.
            if (Player.QuitRequested) {
                return Quit();
            }
        }
        return Quit();
    }

    static int Quit() {
        Player.SendMessageToAll("OnApplicationQuit");
        return 0;
    }

    static float Number(string text) {
        // Invariant culture makes "0.5" parse as one half whatever the machine's locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
