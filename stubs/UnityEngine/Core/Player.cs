// Stand-in for the Unity player loop (Unity engine): the world's objects, messages, frames, scene loads, Instantiate/Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Player
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<KeyValuePair<string, AsyncOperation>> pendingLoads = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        static int deferAwake;
        internal static string activeScene = "";

        public static bool QuitRequested { get; set; }
        public static bool EchoLog = true;
        public static event Action<LogType, string> LogMessage;
        internal static event Action<float> FrameTick;
        internal static event Action AfterFixedUpdate;
        internal static event Action EndOfFrame;
        internal static event Action WorldReset;

        // Wipes the world (no messages: the old world is simply gone) and loads the scene.
        public static void Boot(string sceneName, int seed = 1)
        {
            foreach (var go in objects) { go.destroyed = true; go.activeState = false; }
            foreach (var c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            Coroutine.running.Clear();
            pendingLoads.Clear();
            deferAwake = 0;
            activeScene = "";
            QuitRequested = false;
            Time.Reset();
            Resources.ClearCache();
            Raise(WorldReset);
            Random.InitState(seed);
            LoadSceneNow(sceneName, LoadSceneMode.Single);
        }

        public static void Step()
        {
            Time.Advance();
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            if (pendingLoads.Count > 0)
            {
                var loads = pendingLoads.ToArray();
                pendingLoads.Clear();
                foreach (var l in loads)
                {
                    // Loads queued by LoadScene and LoadSceneAsync all run here, at the start of
                    // the next Step. Unity's LoadSceneAsync can spread its loading over several
                    // frames.
                    LoadSceneNow(l.Key.Substring(1), l.Key[0] == 'A' ? LoadSceneMode.Additive : LoadSceneMode.Single);
                    l.Value.Complete();
                }
            }
            StartPass();
            // FixedUpdate runs exactly once per Step. Unity runs it zero or more times a frame, as
            // many times as fixed timesteps fit into the elapsed time.
            Dispatch("FixedUpdate");
            Raise(AfterFixedUpdate);
            StartPass();
            Dispatch("Update");
            Coroutine.Tick(false);
            if (FrameTick != null)
                try { FrameTick(Time.deltaTime); } catch (Exception e) { Debug.LogException(e); }
            Dispatch("LateUpdate");
            Coroutine.Tick(true);
            Raise(EndOfFrame);
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds * 30f);
            for (int i = 0; i < n; i++) Step();
        }

        public static void SendMessageToAll(string message, params object[] args)
        {
            foreach (var c in components.ToArray())
                if (c is Behaviour b && !b.destroyed && b.awoken && b.enabled && b.go.activeInHierarchy) Send(b, message, args);
        }

        static void Raise(Action a)
        {
            if (a != null) try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Write(LogType type, string message)
        {
            var handler = LogMessage;
            if (handler != null) handler(type, message);
            if (EchoLog)
                Console.Out.WriteLine("[" + (type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning" : type == LogType.Exception ? "Exception" : "Error") + "] " + message);
        }

        // ---- messages ----

        static MethodInfo FindMessage(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            MethodInfo found;
            if (messages.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && t != typeof(Component) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc) { found = m; break; }
            messages[key] = found;
            return found;
        }

        // Calls a Unity message on one component if its class defines it; exceptions are logged.
        internal static bool Send(Component c, string name, params object[] args)
        {
            var m = FindMessage(c.GetType(), name, args == null ? 0 : args.Length);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(c, args == null || args.Length == 0 ? null : args);
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (Exception e) { Debug.LogException(e, c); }
            return true;
        }

        static bool Live(Behaviour b) { return !b.destroyed && b.enabled && b.go.activeInHierarchy; }

        static void StartPass()
        {
            foreach (var c in components.ToArray())
                if (c is Behaviour b && !b.started && b.awoken && Live(b))
                {
                    b.started = true;
                    if (FindMessage(b.GetType(), "Start", 0) != null) Send(b, "Start");
                }
        }

        static void Dispatch(string message)
        {
            foreach (var c in components.ToArray())
                if (c is Behaviour b && b.started && FindMessage(b.GetType(), message, 0) != null && Live(b)) Send(b, message);
        }

        static void Awaken(Component c)
        {
            c.awoken = true;
            Send(c, "Awake");
            if (!c.destroyed && c is Behaviour b && b.enabled && c.go.activeState) Send(c, "OnEnable");
        }

        internal static void BeginDefer() { deferAwake++; }
        internal static bool Deferring { get { return deferAwake > 0; } }

        // List lookups by identity (Object.Equals follows fake null, as in Unity).
        internal static int IndexRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++) if (ReferenceEquals(list[i], item)) return i;
            return -1;
        }
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexRef(list, item);
            if (i >= 0) list.RemoveAt(i);
        }

        // Ends a build (view, clone): Awake and OnEnable, in creation order, for the new components of active objects.
        internal static void EndDefer()
        {
            if (--deferAwake > 0) return;
            foreach (var c in components.ToArray())
            {
                if (c.awoken || c.destroyed) continue;
                c.go.activeState = c.go.activeInHierarchy;
                if (c.go.activeState) Awaken(c);
            }
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++) foreach (var k in list[i].tr.kids) list.Add(k.go);
            return list;
        }

        // After SetActive/SetParent: runs Awake/OnEnable or OnDisable where the active-in-hierarchy state changed.
        internal static void SyncActive(GameObject root)
        {
            if (deferAwake > 0 || root == null || root.destroyed) return;
            foreach (var g in Subtree(root))
            {
                bool now = g.activeInHierarchy;
                if (now == g.activeState || g.destroyed) continue;
                g.activeState = now;
                foreach (var c in g.comps.ToArray())
                {
                    if (c.destroyed || g.activeState != now) continue;
                    if (now && !c.awoken) Awaken(c);
                    else if (c.awoken && c is Behaviour b && b.enabled) Send(c, now ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + type + " is not a component type");
                return null;
            }
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            if (c is Transform t) go.SetTransform(t);
            else
            {
                c.go = go;
                go.comps.Add(c);
                components.Add(c);
            }
            if (deferAwake == 0 && go.activeState) Awaken(c);
            return c;
        }

        // ---- destruction ----

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed || go.dying) return;
            var all = Subtree(go);
            foreach (var g in all) g.dying = true;
            foreach (var g in all)
                if (g.activeState)
                    foreach (var c in g.comps.ToArray())
                        if (c.awoken && !c.destroyed && c is Behaviour b && b.enabled) Send(c, "OnDisable");
            foreach (var g in all)
                foreach (var c in g.comps.ToArray())
                    if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
            foreach (var g in all)
            {
                g.destroyed = true;
                g.activeState = false;
                foreach (var c in g.comps) c.destroyed = true;
            }
            if (go.tr.parentTr != null) RemoveRef(go.tr.parentTr.kids, go.tr);
            go.tr.parentTr = null;
        }

        internal static void DestroyComponent(Component c, bool messages)
        {
            if (messages && c.awoken)
            {
                if (c is Behaviour b && b.enabled && c.go.activeState) Send(c, "OnDisable");
                Send(c, "OnDestroy");
            }
            c.destroyed = true;
            RemoveRef(c.go.comps, c);
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null)
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            BeginDefer();
            try
            {
                clone = CloneTree(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                foreach (var pair in map) if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
                if (pos.HasValue) { clone.tr.position = pos.Value; clone.tr.rotation = rot.Value; }
                else if (parent == null || worldStays) { clone.tr.position = srcGo.tr.position; clone.tr.rotation = srcGo.tr.rotation; }
                if (parent != null) clone.tr.SetParent(parent, worldStays || pos.HasValue);
            }
            finally { EndDefer(); }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.SetActiveRaw(src.activeSelf);
            if (src.tr.GetType() != typeof(Transform)) g.SetTransform((Transform)Activator.CreateInstance(src.tr.GetType(), true));
            g.tr.localPosition = src.tr.localPosition;
            g.tr.localRotation = src.tr.localRotation;
            g.tr.localScale = src.tr.localScale;
            map[src] = g;
            map[src.tr] = g.tr;
            foreach (var c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.comps.Add(n);
                components.Add(n);
                map[c] = n;
            }
            foreach (var k in src.tr.kids)
            {
                var kc = CloneTree(k.go, map);
                kc.tr.parentTr = g.tr;
                g.tr.kids.Add(kc.tr);
            }
            return g;
        }

        // Copies the component's own field values (engine plumbing excluded), remapping references into the copied hierarchy.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            // Every instance field of the component's own classes is copied here, private and
            // unserialized ones included. Unity's Instantiate copies only serialized fields, so
            // there other fields keep the values set by the constructor and field initializers.
            for (var t = src.GetType(); t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                if (t == typeof(Behaviour)) { ((Behaviour)dst).enabledRaw = ((Behaviour)src).enabledRaw; continue; }
                if (t == typeof(MonoBehaviour)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(dst, Remap(f.GetValue(src), map, 0));
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
            if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            var type = v.GetType();
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map, depth), i);
                return copy;
            }
            if (v is IList list && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var e in list) copy.Add(Remap(e, map, depth));
                return copy;
            }
            // Dictionaries are copied too, though Unity's serializer does not handle dictionary
            // fields.
            if (v is IDictionary dict && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict) copy[Remap(e.Key, map, depth)] = Remap(e.Value, map, depth);
                return copy;
            }
            bool copyable = type.Assembly == typeof(Object).Assembly || (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly);
            // Nested objects are copied only one level deep and deeper ones stay shared with the
            // source, whereas Unity's serializer copies nested serializable classes further down.
            if (depth > 0 || !copyable) return v;
            var clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(clone, Remap(f.GetValue(v), map, depth + 1));
            return clone;
        }

        // ---- scenes ----

        static string ScenePath(string sceneName) { return Path.Combine(AppContext.BaseDirectory, "Scenes", sceneName + ".view"); }

        static void NoScene(string sceneName)
        {
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }

        internal static AsyncOperation QueueLoad(string sceneName, LoadSceneMode mode)
        {
            if (!File.Exists(ScenePath(sceneName))) { NoScene(sceneName); return null; }
            var op = new AsyncOperation();
            pendingLoads.Add(new KeyValuePair<string, AsyncOperation>((mode == LoadSceneMode.Additive ? "A" : "S") + sceneName, op));
            return op;
        }

        internal static void LoadSceneNow(string sceneName, LoadSceneMode mode)
        {
            var path = ScenePath(sceneName);
            if (!File.Exists(path)) { NoScene(sceneName); return; }
            if (mode == LoadSceneMode.Single)
                foreach (var go in objects.ToArray())
                    if (!go.destroyed && go.tr.parentTr == null && !go.asset) DestroyGameObject(go);
            activeScene = sceneName;
            View.Build(File.ReadAllText(path), path, false);
        }
    }
}
