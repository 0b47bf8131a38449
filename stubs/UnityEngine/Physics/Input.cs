// Stand-in for UnityEngine.Input, KeyCode, Touch, TouchPhase and Screen (Unity engine): the input the host sets, on a 1280 x 720 screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, W = 119, LeftAlt = 308 }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        internal int id;
        internal Vector2 pos;
        internal TouchPhase ph;

        public int fingerId { get { return id; } }
        public Vector2 position { get { return pos; } }
        public TouchPhase phase { get { return ph; } }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 96f; } }
    }

    public static class Input
    {
        // Held state lasts until changed; the Down/Up sets hold for the one frame that follows the change.
        internal static Vector3 mouse;
        internal static readonly bool[] buttons = new bool[3];
        internal static readonly HashSet<int> buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly List<Touch> touchList = new List<Touch>();

        static Input()
        {
            Player.EndOfFrame += () => { buttonsDown.Clear(); buttonsUp.Clear(); keysDown.Clear(); keysUp.Clear(); };
            Player.WorldReset += () =>
            {
                mouse = Vector3.zero;
                for (int i = 0; i < buttons.Length; i++) buttons[i] = false;
                buttonsDown.Clear(); buttonsUp.Clear(); keys.Clear(); keysDown.Clear(); keysUp.Clear(); axes.Clear(); touchList.Clear();
            };
        }

        public static Vector3 mousePosition { get { return mouse; } }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        public static bool GetMouseButton(int button) { return button >= 0 && button < buttons.Length && buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        public static float GetAxisRaw(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }

        internal static void SetButton(int button, bool held)
        {
            if (buttons[button] == held) return;
            buttons[button] = held;
            (held ? buttonsDown : buttonsUp).Add(button);
        }

        internal static void SetKey(KeyCode key, bool held)
        {
            if (held ? !keys.Add(key) : !keys.Remove(key)) return;
            (held ? keysDown : keysUp).Add(key);
        }
    }

    public static partial class Player
    {
        // A tap as a finger or mouse does it: button 0 pressed at (x, y), held a frame, released the next (well under the game's 0.25 s tap threshold).
        public static void Tap(float x, float y)
        {
            SetMouse(x, y);
            Input.SetButton(0, true);
            Step();
            Step();
            Input.SetButton(0, false);
            Step();
        }

        // Taps the screen point where the ground point (x, 0, z) shows through Camera.main.
        public static void TapWorld(float x, float z)
        {
            var cam = Camera.main;
            if (cam == null) throw new System.InvalidOperationException("TapWorld: there is no active camera tagged MainCamera.");
            var p = cam.WorldToScreenPoint(new Vector3(x, 0f, z));
            Tap(p.x, p.y);
        }

        // Presses a key for one frame (GetKeyDown and GetKey true in it; GetKeyUp in the frame after).
        public static void PressKey(KeyCode key)
        {
            Input.SetKey(key, true);
            Step();
            Input.SetKey(key, false);
        }

        // Holds the Horizontal and Vertical axes (GetAxisRaw) until changed.
        public static void SetAxes(float horizontal, float vertical)
        {
            Input.axes["Horizontal"] = horizontal;
            Input.axes["Vertical"] = vertical;
        }

        public static void SetMouse(float x, float y) { Input.mouse = new Vector3(x, y, 0f); }
    }
}
