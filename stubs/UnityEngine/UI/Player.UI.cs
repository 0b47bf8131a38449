// Stand-in for a player's taps on the UI (Unity uGUI + EventSystem): Player.Click and Player.ScreenLines, the UI part of the driver.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Player
    {
        // Every object of the loaded scenes (inactive ones too, prefab assets not), in hierarchy order.
        public static IEnumerable<GameObject> AllSceneObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in objects.ToArray())
                if (!go.destroyed && !go.asset && go.tr.parentTr == null) AddTree(go.tr, list);
            return list;
        }

        static void AddTree(Transform t, List<GameObject> list)
        {
            list.Add(t.go);
            foreach (var k in t.kids) AddTree(k, list);
        }

        // Taps the active, enabled, interactable Button (or Toggle) on an object named name, as a finger on it would.
        public static bool Click(string name)
        {
            Action press = null;
            foreach (var go in AllSceneObjects())
            {
                if (go.name != name || !go.activeInHierarchy) continue;
                var button = go.GetComponent<Button>();
                if (button != null && button.Clickable()) { press = button.onClick.Invoke; break; }
                var toggle = go.GetComponent<Toggle>();
                if (toggle != null && toggle.Clickable()) { press = () => toggle.isOn = !toggle.isOn; break; }
            }
            if (press == null)
            {
                Debug.LogWarning("Player.Click: nothing clickable is named '" + name + "'");
                return false;
            }
            EventSystem.pointerOverUI = true;
            try { press(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { EventSystem.pointerOverUI = false; }
            return true;
        }

        // The UI a player sees, one element a line in hierarchy order:
        //   text NAME "text"   |   button NAME "label" [(disabled)]   |   toggle NAME on|off "label" [(disabled)]
        public static List<string> ScreenLines()
        {
            var lines = new List<string>();
            var labels = new HashSet<Text>();
            foreach (var go in AllSceneObjects())
            {
                if (!go.activeInHierarchy || Alpha(go.tr) < 0.01f) continue;
                foreach (var c in go.GetComponents<Component>())
                {
                    var sel = c as Selectable;
                    if (sel is Button || sel is Toggle)
                    {
                        var label = Label(go);
                        if (label != null) labels.Add(label);
                        var line = (sel is Button ? "button " : "toggle ") + go.name;
                        if (sel is Toggle) line += ((Toggle)sel).isOn ? " on" : " off";
                        if (label != null) line += " " + Quote(label.text);
                        if (!sel.enabled || !sel.interactable) line += " (disabled)";
                        lines.Add(line);
                    }
                    else if (c is Text && ((Text)c).enabled && !labels.Contains((Text)c))
                        lines.Add("text " + go.name + " " + Quote(((Text)c).text));
                }
            }
            return lines;
        }

        // The product of the CanvasGroup alphas above (and on) the object.
        static float Alpha(Transform t)
        {
            float a = 1f;
            for (; t != null; t = t.parentTr)
                foreach (var g in t.go.GetComponents<CanvasGroup>()) if (g.enabled) a *= g.alpha;
            return a;
        }

        // A button's label: the visible Text on a descendant named "Text", else the first visible Text below it.
        static Text Label(GameObject go)
        {
            Text first = null;
            foreach (var t in go.GetComponentsInChildren<Text>())
            {
                if (!t.enabled) continue;
                if (t.gameObject.name == "Text") return t;
                if (first == null) first = t;
            }
            return first;
        }

        static string Quote(string s)
        {
            return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";
        }
    }
}
