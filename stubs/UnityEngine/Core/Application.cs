// Stand-in for UnityEngine.Application (Unity engine): a desktop player of the free build.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, tvOS = 31
    }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static string identifier { get { return "com.vikingvillage.free"; } }
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("VIKING_VILLAGE_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "VikingVillage");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Quit only sets Player.QuitRequested here, whereas Unity's player shuts down.
        /// </summary>
        public static void Quit() { Player.QuitRequested = true; }
    }
}
