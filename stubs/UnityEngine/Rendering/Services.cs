// Stand-in for UnityEngine.SystemInfo, RemoteSettings and UnityEngine.Analytics (Unity engine): a desktop machine, no server, nothing sent.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>
        /// Fixed values in this stub; Unity reports the running device's hardware.
        /// </summary>
        public static int graphicsShaderLevel { get { return 50; } }
        public static bool supportsShadows { get { return true; } }
        public static int graphicsMemorySize { get { return 4096; } }
    }

    // No server: Updated is raised once per boot, at the end of the frame after the one in which the first handler subscribed
    // (the game has started by then, as when real settings arrive); every GetX returns the default it is given.
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        static UpdatedEventHandler handlers;
        static bool raised;
        static int ticks;

        public static event UpdatedEventHandler Updated { add { if (handlers == null) ticks = 0; handlers += value; } remove { handlers -= value; } }

        static RemoteSettings()
        {
            Player.WorldReset += () => { handlers = null; raised = false; };
            Player.FrameTick += dt =>
            {
                if (raised || handlers == null || ++ticks < 2) return;
                raised = true;
                try { handlers(); } catch (System.Exception e) { Debug.LogException(e); }
            };
        }

        public static int GetInt(string key, int defaultValue) { return defaultValue; }
        public static float GetFloat(string key, float defaultValue) { return defaultValue; }
        public static bool GetBool(string key, bool defaultValue) { return defaultValue; }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>
        /// Sends nothing and always returns Ok; Unity records the event for sending.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName) { return AnalyticsResult.Ok; }
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { return AnalyticsResult.Ok; }
        public static AnalyticsResult FlushEvents() { return AnalyticsResult.Ok; }
    }
}
