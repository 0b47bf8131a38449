/// <summary>
/// Runs the options popup, whose buttons toggle sound effects, music, shadows and tutorial tips
/// through events, and restore purchases. Each toggle sends its event, then relabels its button
/// from the owning manager's current state, so the label reads the state back rather than assuming
/// it flipped. Showing the popup refreshes all four labels, and hiding it announces that the popup
/// closed. The popup closes itself when a game starts.
/// </summary>
public class PopupOptionsController : PopupControllerBase
{

    public override void Initialize()
    {
        //  button callbacks
        AddButtonHandler("SFX", OnSFX);
        AddButtonHandler("Music", OnMusic);
        AddButtonHandler("Shadows", OnShadows);
        AddButtonHandler("RestorePurchases", OnRestorePurchases);
        AddButtonHandler("TutorialTips", OnTutorialTips);
        AddButtonHandler("Exit", ClosePopup);

        CheckIfUnlockedVersion();
    }

    private void OnTutorialTips()
    {
        Context.Me.EventManager.SendEvent(EventId.ToggleTutorialTipsOnOff);
        // The tips state is read after the event is sent, so the label shows what the manager
        // holds at that point.
        RefreshTutorialTipsButton();
    }

    private void OnRestorePurchases()
    {
        DebugEngine.Instance.RestorePurchases();
    }

    public override void RegisterEvents()
    {        
        ObserveEvent(EventId.GameStarted);
        ObserveEvent(EventId.UIMainMenuOptionsClicked);
        ObserveEvent(EventId.AppFreeVersionUnlocked);
    }        

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.GameStarted:
                ClosePopup();
                break;
            case EventId.UIMainMenuOptionsClicked:
                Show(true);
                break;
            case EventId.AppFreeVersionUnlocked:
                CheckIfUnlockedVersion();
                break;
        }
    }        

    private void CheckIfUnlockedVersion()
    {
        bool isIsUnlockedVersion = DebugEngine.Instance.IsUnlockedVersion();
    }

    private void ClosePopup()
    {        
        Show(false);
    }

    public override void Show(bool show)
    {
        // Labels are refreshed before the screen is activated, so settings changed elsewhere
        // appear as soon as the popup opens.
        if (show)
        {
            RefreshMusicButton();
            RefreshSFXButton();
            RefreshShadowsButton();
            RefreshTutorialTipsButton();
        }
        else
        {
            // Sent on every hide, including the close triggered by a game starting.
            Context.Me.EventManager.SendEvent(EventId.UIMainMenuOptionsPopupClosed);
        }

        base.Show(show);
    }

    private void RefreshTutorialTipsButton()
    {
        RefreshButtonHelper("TutorialTips", "show tutorial", Context.Me.TutorialManager.IsTutorialTipsOn);
    }

    private void RefreshMusicButton()
    {
        RefreshButtonHelper("Music", "music", Context.Me.FXManager.IsMusicOn);
    }

    private void RefreshSFXButton()
    {
        RefreshButtonHelper("SFX", "sound fx", Context.Me.FXManager.IsSFXOn);
    }

    private void RefreshShadowsButton()
    {
        RefreshButtonHelper("Shadows", "shadows", Context.Me.DayNightManager.IsShadowsOn);
    }

    private void RefreshButtonHelper(string buttonName, string buttonText, bool isOn)
    {
        // For example, music on gives "music: on" and shadows off gives "shadows: off".
        SetButtonText(buttonName, string.Format("{0}: {1}", buttonText, GetOnOffText(isOn)));
    }

    private string GetOnOffText(bool isOn)
    {
        return isOn ? "on" : "off";
    }

    private void OnMusic()
    {
        Context.Me.EventManager.SendEvent(EventId.ToggleMusicOnOff);
        RefreshMusicButton();
    }

    private void OnSFX()
    {
        Context.Me.EventManager.SendEvent(EventId.ToggleSFXOnOff);
        RefreshSFXButton();
    }

    private void OnShadows()
    {
        Context.Me.EventManager.SendEvent(EventId.ToggleShadowsOnOff);
        RefreshShadowsButton();
    }
}
