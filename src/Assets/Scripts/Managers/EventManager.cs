/*
 * Acts as a central publish-subscribe hub: managers register callbacks per EventId, and SendEvent
 * calls every registered callback synchronously, in registration order, before it returns. Most
 * SendEvent overloads pack their arguments into a GameEvent taken from a pool and return it,
 * reset, once all observers have run, so an observer must not keep the GameEvent after its call.
 * The argument-less overload passes null instead, and the GameEvent overload passes the caller's
 * own object without pooling it.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventManager : ManagerBase {

  private Dictionary<EventId, List<EventObserver>> observers;  // contains all events to respective observers
  private Stack<GameEvent> gameEventPool; // create a pool of game event cookies, so we don't keep instantiating them

  public string[] debugShowEvents;

  public EventManager() {
    // create a new array of observers based on the size of events
    observers = new Dictionary<EventId, List<EventObserver>>();
    gameEventPool = new Stack<GameEvent>();

    // add empty lists to observers array (based on size of events enum)
    foreach (var key in System.Enum.GetValues(typeof(EventId))) {
      // Every EventId gets a list up front, so the indexer lookups below never miss a key, even
      // after Destroy.
      observers.Add((EventId)key, new List<EventObserver>());
    }
  }


  /// <summary>
  /// When set, registrations are still accepted, but each is logged as an error.
  /// </summary>
  private bool WarnObserverRegistration { get; set; }

  public void SetObserverRegistrationWarning(bool warn) {
    this.WarnObserverRegistration = warn;
  }

  // register an observer to an event
  public void RegisterObserver(EventId eventId, EventObserver observer) {
    if (WarnObserverRegistration) {
      Debug.LogErrorFormat("EventManager: Events being registered during component initialization. EventId: {0}",
        eventId.ToString());
    }

    List<EventObserver> list = observers[eventId];
    // Delegates compare equal when they share a target and a method, so the same method of the
    // same object cannot be added twice for one event; a repeat is logged and ignored.
    if (!list.Contains(observer)) {
      list.Add(observer);
    } else {
      Debug.LogErrorFormat("EventManager: Duplicate registration: EventId: {0}",
        eventId.ToString());
    }
  }

  // unregister an observer from this event
  public void UnregisterObserver(EventId eventId, EventObserver observer) {
    // Removing an observer that was never registered changes nothing.
    List<EventObserver> list = observers[eventId];
    list.Remove(observer);
  }

  // unregister an observer from all event lists
  public void UnregisterAllEvents(EventObserver observer) {
    foreach (var list in observers.Values) {
      if (list.Contains(observer)) {
        list.Remove(observer);
      }
    }
  }

  /// <summary>
  /// Reuses a returned GameEvent when one is free and otherwise allocates a new one. A send nested
  /// inside another observer's dispatch gets a different instance, because the outer one has not
  /// been returned yet.
  /// </summary>
  private GameEvent GetGameEvent() {
    if (gameEventPool.Count > 0) {
      return gameEventPool.Pop();
    }
    return new GameEvent();
  }

  private void ReturnGameEvent(GameEvent gameEvent) {
    if (gameEvent != null) {
      gameEvent.Reset();
      gameEventPool.Push(gameEvent);
    }
  }

  // send event to all observers
  public void SendEvent(EventId eventId) {
    // Observers of argument-less events receive null args and must not read from them.
    SendEventHelper(eventId, null);
  }

  public void SendEvent(EventId eventId, Entity entity) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetEntity(entity);
    SendEventHelper(eventId, gameEvent);
  }

  /// <summary>
  /// The caller owns this GameEvent, so it is neither reset nor pooled after dispatch.
  /// </summary>
  public void SendEvent(EventId eventId, GameEvent gameEvent) {
    SendEventHelper(eventId, gameEvent, false);
  }

  public void SendEvent(EventId eventId, Entity entity, object cookie) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetEntity(entity);
    gameEvent.SetCookie(cookie);
    SendEventHelper(eventId, gameEvent);
  }

  public void SendEvent(EventId eventId, Entity entity, bool cookie) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetEntity(entity);
    gameEvent.SetBoolValue(cookie);
    SendEventHelper(eventId, gameEvent);
  }

  public void SendEvent(EventId eventId, int value) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetIntValue(value);
    SendEventHelper(eventId, gameEvent);
  }

  public void SendEvent(EventId eventId, GameViewType gameViewType) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetGameViewType(gameViewType);
    SendEventHelper(eventId, gameEvent);
  }

  // send two pieces of info
  public void SendEvent(EventId eventId, int value, string strValue) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetIntValue(value);
    gameEvent.SetStringValue(strValue);
    SendEventHelper(eventId, gameEvent);
  }

  public void SendEvent(EventId eventId, object cookie, string strValue) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetCookie(cookie);
    gameEvent.SetStringValue(strValue);
    SendEventHelper(eventId, gameEvent);
  }

  // send two pieces of info
  public void SendEvent(EventId eventId, object cookie, bool boolValue) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetCookie(cookie);
    gameEvent.SetBoolValue(boolValue);
    SendEventHelper(eventId, gameEvent);
  }

  public void SendEvent(EventId eventId, int value, ResourceType resourceType) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetIntValue(value);
    gameEvent.SetResourceType(resourceType);
    SendEventHelper(eventId, gameEvent);
  }

  // send three pieces of info
  public void SendEvent(EventId eventId, int value, ResourceType resourceType, Entity entity) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetEntity(entity);
    gameEvent.SetIntValue(value);
    gameEvent.SetResourceType(resourceType);
    SendEventHelper(eventId, gameEvent);
  }

  // send two pieces of info (string)
  public void SendEvent(EventId eventId, Entity entity, string value) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetEntity(entity);
    gameEvent.SetStringValue(value);
    SendEventHelper(eventId, gameEvent);
  }

  public void SendEvent(EventId eventId, string value) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetStringValue(value);
    SendEventHelper(eventId, gameEvent);
  }

  public void SendEvent(EventId eventId, Vector3 value) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetVector3Value(value);
    SendEventHelper(eventId, gameEvent);
  }

  public void SendEvent(EventId eventId, Entity entity, Vector3 value) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetEntity(entity);
    gameEvent.SetVector3Value(value);
    SendEventHelper(eventId, gameEvent);
  }

  public void SendEvent(EventId eventId, Entity entity, int cookie) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetEntity(entity);
    gameEvent.SetIntValue(cookie);
    SendEventHelper(eventId, gameEvent);
  }

  public void SendEvent(EventId eventId, bool value) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetBoolValue(value);
    SendEventHelper(eventId, gameEvent);
  }

  public void SendEvent(EventId eventId, bool value, string strValue) {
    GameEvent gameEvent = GetGameEvent();
    gameEvent.SetBoolValue(value);
    gameEvent.SetStringValue(strValue);
    SendEventHelper(eventId, gameEvent);
  }

  /// <summary>
  /// Count is read on every step, so an observer added during dispatch also runs in this pass.
  /// </summary>
  private void SendEventHelper(EventId eventId, GameEvent gameEvent, bool poolCookie = true) {
    List<EventObserver> observerlist = observers[eventId];
    // An event with no observers only triggers a warning; the pooled GameEvent is still returned.
    if (observerlist.Count < 1) {
      Debug.LogWarningFormat("No observers found for event ID: {0}", eventId);
    }
    for (int i = 0; i < observerlist.Count; i++) {
      observerlist[i](eventId, gameEvent);
    }
    if (poolCookie) {
      ReturnGameEvent(gameEvent);
    }
  }


  /// <summary>
  /// Clears every observer list but keeps the keys, so later registrations and sends still work.
  /// </summary>
  public override void Destroy() {
    foreach (var list in observers.Values) {
      if (list.Count > 0) {
        list.Clear();
      }
    }
  }
}
