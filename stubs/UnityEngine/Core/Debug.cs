// Stand-in for UnityEngine.Debug (Unity engine): the log, raised on Player.LogMessage and echoed to the console.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// Fixed false here, while Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Player.Write(LogType.Log, Text(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Player.Write(LogType.Warning, Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Player.Write(LogType.Error, Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception) { LogException(exception, null); }
        /// <summary>
        /// Unlike Unity, which logs the exception as given, this stub first drops
        /// TargetInvocationException wrappers and System.Reflection stack frames.
        /// </summary>
        public static void LogException(Exception exception, Object context)
        {
            while (exception is System.Reflection.TargetInvocationException && exception.InnerException != null) exception = exception.InnerException;
            var frames = (exception.StackTrace ?? "").Split('\n');
            var stack = string.Join("\n", System.Array.FindAll(frames, f => !f.TrimStart().StartsWith("at System.Reflection.")));
            Player.Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + "\n" + stack);
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
