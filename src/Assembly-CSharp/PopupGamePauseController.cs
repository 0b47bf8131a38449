/*
 * Drives the in-game pause popup. Its buttons close it, send the player home, open the rating
 * page, or start the full-version purchase. It opens and closes itself in response to events from
 * the event manager. Pausing takes an event round trip: once the game has started, a toggle event
 * either resumes or sends UIPauseClicked, which this controller also observes and answers by
 * showing itself. Unlock events rerun the check that hides the unlock button and relabels it with
 * the store price.
 */
using UnityEngine;

public class PopupGamePauseController : PopupControllerBase
{
    public override void Initialize()
    {
        base.Initialize();

        AddButtonHandler("Close", OnCloseClicked);            
        AddButtonHandler("Home", OnHomeClicked);
        AddButtonHandler("Resume", OnResumeClicked);
        AddButtonHandler("RateGame", OnRateGameClicked);
        AddButtonHandler("UnlockGame", OnUnlockClicked);
       
        // Runs after the handlers are added, because it finds the unlock button by the name
        // registered above.
        CheckIfUnlocked();
    }
            
    private void OnUnlockClicked()
    {
        if (!DebugEngine.Instance.IsUnlockedVersion())
        {                
            DebugEngine.Instance.PurchaseFullVersion();                         
            // The label keeps this text until an unlock event reruns CheckIfUnlocked and replaces
            // it.
            SetButtonText("UnlockGame", "unlocking...");
        }
    }

    private void CheckIfUnlocked()
    {
        GameObject unlockButtonGo = GetButtonGO("UnlockGame");
        unlockButtonGo.SetActive(!DebugEngine.Instance.IsUnlockedVersion());

        // The label is the price string behind a fixed word; for example, a price string of
        // "$1.99" gives "unlock $1.99".
        string text = string.Format("unlock {0}", DebugEngine.Instance.GetUnlockIAPPriceString());
        SetButtonText("UnlockGame", text);
    }

    private void OnRateGameClicked()
    {
        Engine.Instance.ManageriOS.OpenRatingPage();
    }

    private void OnResumeClicked()
    {
        // Resume has no behaviour of its own: it sends the same close event and hides the popup
        // exactly as the close button does.
        OnCloseClicked();
    }

    private void OnHomeClicked()
    {        
        // The popup hides before the home event goes out, so it is already gone when listeners of
        // that event react.
        Show(false);
        Context.Me.EventManager.SendEvent(EventId.UIPauseHomeButtonClicked);
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.GameOver);

        ObserveEvent(EventId.UIPauseClicked);
        ObserveEvent(EventId.UIPausePopupToggled);
        ObserveEvent(EventId.AppFreeVersionUnlocked);
        ObserveEvent(EventId.AppFullVersionUnlockSuccess);
    }

    private void OnAutoSpawnMinionsClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIDebugAutoSpawnMinionsClicked);            
        RefreshDebugStates();
    }

    private void OnFollowCameraClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIDebugFollowPlayerClicked);
    }

    private void OnFullCoinsClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIDebugFullResourcesClicked);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        base.OnEvent(eventId, args);

        switch (eventId)
        {
            case EventId.UIPausePopupToggled:
                // Toggles are ignored until gameplay has started, so this event cannot open the
                // pause popup from menus.
                if (Context.Me.GameplayManager.HasGameStarted())
                {
                    // Opening does not call Show directly. It sends UIPauseClicked so every
                    // observer of that event reacts, and this controller shows itself when the
                    // event comes back to it.
                    if (IsVisible)
                        OnResumeClicked();
                    else
                        Context.Me.EventManager.SendEvent(EventId.UIPauseClicked);
                }
                break;
            case EventId.AppFreeVersionUnlocked:
            case EventId.AppFullVersionUnlockSuccess:
                CheckIfUnlocked();
                break;
            case EventId.GameOver:
                Show(false);
                break;
            case EventId.UIPauseClicked:
                Show(true);
                break;
        }
    }

    private void OnCloseClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.UIPausePopupCloseClicked);
        Show(false);
    }
    
    private void RefreshDebugStates()
    {
        
    }
}
