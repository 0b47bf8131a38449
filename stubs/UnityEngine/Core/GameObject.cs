// Stand-in for UnityEngine.GameObject (Unity engine): scene node holding components, tag, layer and active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool asset;        // a loaded prefab: an inactive template kept out of the scene
        internal bool activeState;  // the active-in-hierarchy state the messages were last sent for
        internal bool dying;
        string goName;
        bool self = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            goName = name;
            SetTransform(new Transform());
            tr.awoken = !Player.Deferring;
            activeState = activeInHierarchy;
            Player.objects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        internal void SetTransform(Transform t)
        {
            t.go = this;
            if (tr == null) comps.Insert(0, t);
            else { comps[Player.IndexRef(comps, tr)] = t; tr.destroyed = true; t.CopyFrom(tr); }
            tr = t;
            Player.components.Add(t);
        }

        internal override string GetName() { return goName; }
        internal override void SetName(string value) { goName = value; }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag is set that is not defined in
        /// the Tag Manager, and CompareTag logs an error for one.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// There is no range check here, while Unity takes only layers 0 to 31 and logs an error
        /// for any other value.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (var t = tr; t != null; t = t.parentTr)
                {
                    if (!t.go.self) return false;
                    if (t.parentTr == null && t.go.asset) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (self == value || destroyed) return;
            self = value;
            Player.SyncActive(this);
        }

        internal void SetActiveRaw(bool value) { self = value; }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return Player.AddComponent(this, componentType); }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in comps) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }
        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            foreach (var c in Collect(typeof(T), includeInactive)) list.Add((T)(object)c);
            return list.ToArray();
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect(type, includeInactive).ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (var t = tr; t != null; t = t.parentTr)
                if (t.go.activeInHierarchy) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }

        List<Component> Collect(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            foreach (var go in Player.Subtree(this))
                if (includeInactive || go.activeInHierarchy)
                    foreach (var c in go.comps) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
            return list;
        }

        // Active objects of the loaded scenes: by name, or by path "A/B/C" ("/A/B" = from a root).
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            var parts = name.Split('/');
            bool fromRoot = name.StartsWith("/");
            foreach (var go in Player.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || go.goName != parts[parts.Length - 1]) continue;
                var t = go.tr;
                int i = parts.Length - 2;
                for (; i >= (fromRoot ? 1 : 0); i--)
                {
                    t = t.parentTr;
                    if (t == null || t.go.goName != parts[i]) break;
                }
                if (i < (fromRoot ? 1 : 0) && (!fromRoot || t.parentTr == null)) return go;
            }
            return null;
        }
    }
}
