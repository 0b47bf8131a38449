/*
 * Shows an info popup when UIInfoClicked is observed; its Close button announces UIInfoPopupClosed
 * and hides it.
 */
using UnityEngine.Events;

public class PopupInfoController : PopupControllerBase
{
    public override void Initialize()
    {
        //  button callbacks
        AddButtonHandler("Close", ClosePopup);
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.UIInfoClicked);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.UIInfoClicked:
                Show(true);
                break;
        }
    }

    private void ClosePopup()
    {
        // The closed event is sent before the popup hides.
        Context.Me.EventManager.SendEvent(EventId.UIInfoPopupClosed);
        Show(false);
    }
}
