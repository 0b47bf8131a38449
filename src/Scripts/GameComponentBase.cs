/*
 * Base for composite game components: a container attached to a GameObject keeps child components
 * in a type-keyed dictionary and an ordered list, and forwards lifecycle calls to each child in
 * insertion order. SetGO must run before Add, Has, Get or Remove, because it creates both
 * collections. Create registers events and then initializes, Destroy unregisters and destroys
 * children, and the update methods cascade down the tree unless CanUpdate returns false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameComponentBase : MonoBehaviour
{
    #region Properties

    public GameObject GO { get; private set; }
    protected Dictionary<Type, GameComponentBase> Components { get; set; }
    protected List<GameComponentBase> ComponentList { get; set; }

    #endregion

    #region Public

    /// <summary>
    /// Replaces both collections, so calling it again discards any children already recorded.
    /// </summary>
    public void SetGO(GameObject go)
    {
        GO = go;
        Components = new Dictionary<Type, GameComponentBase>();
        ComponentList = new List<GameComponentBase>();
    }

    public virtual void OnAddedToContainer(GameObject parentGO)
    { }

    public virtual void Initialize()
    {
        // Children are initialized before this object's OnInitialized hook, so the hook can rely
        // on them being ready.
        if (ComponentList != null)
        {
            for (var i = 0; i < ComponentList.Count; i++)
            {
                ComponentList[i].Initialize();
            }
        }

        OnInitialized();
    }

    public virtual void RegisterEvents()
    {
        if (ComponentList != null)
        {
            for (var i = 0; i < ComponentList.Count; i++)
            {
                ComponentList[i].RegisterEvents();
            }
        }
    }

    public virtual void OnEvent(EventId eventId, GameEvent args)
    {}

    public virtual void UnregisterEvents()
    {
        if (ComponentList != null)
        {
            for (var i = 0; i < ComponentList.Count; i++)
            {
                // Only the direct children's OnEvent handlers and this object's own are
                // unregistered here; deeper levels are reached through each child's Destroy.
                Context.Me.EventManager.UnregisterAllEvents(new EventObserver(ComponentList[i].OnEvent));
            }
        }
        Context.Me.EventManager.UnregisterAllEvents(new EventObserver(OnEvent));
    }

    public void Create()
    {
        RegisterEvents();
        Initialize();
    }

    public virtual void Destroy()
    {
        UnregisterEvents();
        if (ComponentList != null)
        {
            for (var i = 0; i < ComponentList.Count; i++)
            {
                ComponentList[i].Destroy();
            }
        }
    }

    protected virtual void OnComponentAdded<T>(T component) where T : GameComponentBase
    {}

    protected virtual void OnInitialized()
    {}

    /// <summary>
    /// When false, DoUpdate, DoLateUpdate and DoFixedUpdate skip this object and its whole subtree.
    /// </summary>
    protected virtual bool CanUpdate()
    {
        return true;
    }

    public virtual void DoUpdate(float dt)
    {
        if (!CanUpdate())
        {
            return;
        }

        if (ComponentList != null)
        {
            for (var i = 0; i < ComponentList.Count; i++)
            {
                ComponentList[i].DoUpdate(dt);
            }
        }
    }

    public virtual void DoAlwaysOnUpdate(float dt)
    {
        // Unlike the other update methods, this one ignores CanUpdate and always reaches every
        // child.
        if (ComponentList != null)
        {
            for (var i = 0; i < ComponentList.Count; i++)
            {
                ComponentList[i].DoAlwaysOnUpdate(dt);
            }
        }
    }

    public virtual void DoLateUpdate(float dt)
    {
        if (!CanUpdate())
        {
            return;
        }

        if (ComponentList != null)
        {
            for (var i = 0; i < ComponentList.Count; i++)
            {
                ComponentList[i].DoLateUpdate(dt);
            }
        }
    }

    public virtual void DoFixedUpdate(float dt)
    {
        if (!CanUpdate())
        {
            return;
        }

        if (ComponentList != null)
        {
            for (var i = 0; i < ComponentList.Count; i++)
            {
                ComponentList[i].DoFixedUpdate(dt);
            }
        }
    }

    public T Add<T>() where T : GameComponentBase
    {
        // Without a GameObject nothing is added and null is returned.
        if (GO == null)
        {
            return default(T);
        }

        if (Context.Me.EventManager != null)
        {
            // The event manager's registration warning is switched on only while the Unity
            // component is created and its hooks run.
            Context.Me.EventManager.SetObserverRegistrationWarning(true);
        }

        var component = GO.AddComponent<T>();

        OnComponentAdded(component);
        component.OnAddedToContainer(GO);
        // Keyed by typeof(T): a second Add of the same T throws from Dictionary.Add, and a
        // component added as a derived type is not found by Get of its base type.
        Components.Add(typeof(T), component);
        ComponentList.Add(component);

        if (Context.Me.EventManager != null)
        {
            Context.Me.EventManager.SetObserverRegistrationWarning(false);
        }
        return component;
    }

    public bool Has<T>() where T : GameComponentBase
    {
        return Components.ContainsKey(typeof(T));
    }

    public T Get<T>() where T : GameComponentBase
    {
        if (Has<T>() == false)
        {
            return default(T);
        }

        return Components[typeof(T)] as T;
    }

    public void Remove<T>() where T : GameComponentBase
    {
        if (Has<T>() == false)
        {
            return;
        }

        var component = Get<T>();

        // Removes the entry from both collections, unregisters the component's events and hands it
        // to UnityEngine.Object.Destroy, which Unity carries out after the current update rather
        // than at once.
        ComponentList.Remove(component);
        Components.Remove(typeof(T));
        component.UnregisterEvents();
        Destroy(component);
    }

    public void LogError(string format, params object[] args)
    {
        Debug.LogErrorFormat(format, args);
    }

    public void ObserveEvent(EventId eventId)
    {
        // Registers this object's OnEvent for the given event ID; UnregisterEvents later removes
        // all of its registrations.
        Context.Me.EventManager.RegisterObserver(eventId, new EventObserver(OnEvent));
    }

    #endregion
}
