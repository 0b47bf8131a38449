// Stand-in for UnityEngine.Time (Unity engine): the player's clock, one frame of 1/30 s per step.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameSeconds = 1f / 30f;
        internal static double now, unscaledNow;

        public static float time { get { return (float)now; } }
        public static double timeAsDouble { get { return now; } }
        public static float unscaledTime { get { return (float)unscaledNow; } }
        /// <summary>
        /// Both deltas stay 1/30 s here; Unity measures deltaTime each frame and defaults
        /// fixedDeltaTime to 0.02 s.
        /// </summary>
        public static float deltaTime { get { return FrameSeconds; } }
        public static float fixedDeltaTime { get { return FrameSeconds; } }
        public static int frameCount { get; internal set; }

        internal static void Reset() { now = unscaledNow = 0; frameCount = 0; }
        internal static void Advance() { frameCount++; unscaledNow += FrameSeconds; now += FrameSeconds; }
    }
}
