/// <summary>
/// Turns pause and info popup clicks into GamePaused events. UIPauseClicked or UIInfoClicked send
/// true, and closing either popup sends false. Two events are registered directly with the
/// EventManager and two through ObserveEvent, and all four arrive at OnEvent.
/// </summary>
public class PauseManager : ManagerBase
{
	public override void RegisterEvents()
	{
		Context.Me.EventManager.RegisterObserver(EventId.UIPauseClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.UIPausePopupCloseClicked, OnEvent);
		ObserveEvent(EventId.UIInfoClicked);
		ObserveEvent(EventId.UIInfoPopupClosed);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		switch (eventId)
		{
			case EventId.UIPauseClicked:
			case EventId.UIInfoClicked:
			{
				PauseGame(true);
				break;
			}
			case EventId.UIPausePopupCloseClicked:
			case EventId.UIInfoPopupClosed:
			{
				PauseGame(false);
				break;
			}
		}
	}

	private void PauseGame(bool pause)
	{
		Context.Me.EventManager.SendEvent(EventId.GamePaused, pause);
	}
}
