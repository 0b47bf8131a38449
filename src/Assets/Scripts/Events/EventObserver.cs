/// <summary>
/// Callback for an event, given its EventId and its GameEvent arguments.
/// </summary>
public delegate void EventObserver(EventId eventId, GameEvent args);
