// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): assets read from <BaseDirectory>/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text ?? ""; }
        public string text { get { return content; } }
        /// <summary>
        /// Re-encodes the text as UTF-8, while Unity's bytes gives the file's raw contents, so a
        /// byte-order mark or data that is not UTF-8 comes out differently here.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
        public override string ToString() { return content; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache() { cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var key = type.FullName + ":" + path;
            Object found;
            if (cache.TryGetValue(key, out found) && found) return found;
            found = Find(path, type);
            if (found != null) cache[key] = found;
            return found;
        }

        static string File(string path, string ext)
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
            return System.IO.File.Exists(full) ? full : null;
        }

        static Object Find(string path, Type type)
        {
            var name = path.Substring(path.LastIndexOf('/') + 1);
            bool any = type == typeof(Object);
            if (any || type == typeof(GameObject))
            {
                var view = File(path, ".view");
                if (view != null)
                {
                    var roots = View.Build(System.IO.File.ReadAllText(view), view, true);
                    return roots.Count > 0 ? roots[0] : null;
                }
            }
            if (any || type == typeof(TextAsset))
            {
                // Only .json and .txt files become TextAssets here. Unity also imports other text
                // extensions, such as .xml, .csv and .bytes.
                var text = File(path, ".json") ?? File(path, ".txt");
                if (text != null) return new TextAsset(System.IO.File.ReadAllText(text)) { name = name };
            }
            // A GameObject path with no asset yields a new, empty, inactive template named after
            // the path, where Unity's Resources.Load gives null.
            if (type == typeof(GameObject))
            {
                Player.BeginDefer();
                var blank = new GameObject(name) { asset = true };
                Player.EndDefer();
                return blank;
            }
            var maker = type.GetMethod("FromResourceText", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy, null, new[] { typeof(string) }, null);
            var source = File(path, ".txt") ?? File(path, ".graph");
            if (maker == null || source == null || !typeof(Object).IsAssignableFrom(type)) return null;
            var result = maker.Invoke(null, new object[] { System.IO.File.ReadAllText(source) }) as Object;
            if (result != null && string.IsNullOrEmpty(result.name)) result.name = name;
            return result;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    // Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): scenes built from their views at the next frame.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Player.QueueLoad(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Player.QueueLoad(sceneName, mode); }
    }
}
