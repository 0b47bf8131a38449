/*
 * Runs the start menu. It binds buttons to handlers, shows three popups (overwrite save, new game,
 * unlock full version) with fade tweens, and starts or resumes games by sending events through the
 * EventManager. Showing any popup first fades out whichever popups are active, so only one is open
 * at a time. The unlock state from DebugEngine drives the IAP button, the Infinite and Peaceful
 * modes, the difficulty toggles and the new-game popup height. That state is rechecked in
 * Initialize and whenever AppFreeVersionUnlocked arrives. Initialize must run before the other
 * methods, because it finds the popup and toggle objects they use.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Text;

public class ScreenStartMenuController : ScreenControllerBase {
    /// <summary>
    /// Fade tweens, one per popup. Each is passed by ref to TweenUtils.AnimateFadeInOut, which can
    /// therefore assign a new sequence to the field.
    /// </summary>
    Sequence overwritePopupSequence = null;
    Sequence newGamePopupSequence = null;
    Sequence unlockPopupSequence = null;

    GameObject overwritePopupGo = null;
    GameObject newGamePopupGo = null;
    GameObject unlockFullVersionPopupGo = null;
    ToggleGroup difficultyToggleGroup = null;
    GameObject toggleNormalGo = null;
    GameObject toggleHardGo = null;
    GameObject difficultyLockedGo = null;

    /// <summary>
    /// Days count last written to the FixedDays button; the initial -1 forces the first refresh.
    /// </summary>
    int lastDaysLeftSet = -1;

    /// <summary>
    /// Rolling debug log shown in DebugText, capped at 10 lines.
    /// </summary>
    List<string> debugTextList = new List<string>();

    #region ScreenControllerBase implementation

    public override void Initialize() {
        overwritePopupSequence = null;
        newGamePopupSequence = null;
        unlockPopupSequence = null;

        lastDaysLeftSet = -1;

        AddButtonHandler("ContinueGame", OnContinueGameClicked);
        AddButtonHandler("Start", OnStartClicked);
        AddButtonHandler("Options", OnOptionsClicked);
        AddButtonHandler("LeaderBoard", OnLeaderboardClicked);
        AddButtonHandler("RateGame", OnRateGameClicked);
        AddButtonHandler("QuitGame", OnQuitGameClicked);
        AddButtonHandler("Achievements", OnAchievementsClicked);
        AddButtonHandler("YesNewGame", OnYesNewGameClicked);
        AddButtonHandler("CancelNewGame", OnCancelNewGameClicked);
        AddButtonHandler("FixedDays", OnFixedDaysClicked);
        AddButtonHandler("Infinite", OnInfiniteClicked);
        AddButtonHandler("Peaceful", OnPeacefulClicked);

        AddButtonHandler("GetFullVersionNewGamePopup", OnShowUnlockPopupClicked);
        AddButtonHandler("UnlockFullVersionMainMenu", OnShowUnlockPopupClicked);
        AddButtonHandler("UnlockFullVersionIAP", OnUnlockFullVersionIAPClicked);
        AddButtonHandler("CloseGetFullVersionPopup", OnCloseUnlockPopupClicked);

        RegisterTextBox("DebugText");
        // Null adds no line but still renders the current list into DebugText in builds that allow
        // it.
        ShowDebugText(null);

        overwritePopupGo = RegisterGameObject("OverwriteGamePopup");
        newGamePopupGo = RegisterGameObject("NewGamePopup");
        unlockFullVersionPopupGo = RegisterGameObject("GetFullVersionPopup");

        GameObject difficultyLayoutGo = Utils.FindGameObject(newGamePopupGo, "DifficultyLayout");
        difficultyToggleGroup = difficultyLayoutGo.GetComponent<ToggleGroup>();

        toggleNormalGo = Utils.FindGameObject(difficultyLayoutGo, "ToggleNormal");
        toggleHardGo = Utils.FindGameObject(difficultyLayoutGo, "ToggleHard");
        difficultyLockedGo = Utils.FindGameObject(newGamePopupGo, "LockedDifficulty");


        // Popups start hidden through direct SetActive calls, without tweens.
        ShowOverwritePopup(false);
        ShowNewGamePopup(false);
        ShowUnlockPopup(false);
        ShowButtons(true);
        RefreshGameCenterButtonsVisibility();
        // Quit is offered only in the editor or on non-mobile platforms.
        ShowButton("QuitGame", Utils.IsEditorOrNonMobilePlatform());

        CheckIfUnlockedVersion();
    }

    private void RefreshGameCenterButtonsVisibility() {
        ShowButton("Achievements", ShouldShowGameCenterAchievementButton());
        ShowButton("LeaderBoard", ShouldShowGameCenterLeaderboardButton());
    }

    private void OnCloseUnlockPopupClicked() {
        AnimateUnlockPopup(false);
    }

    private void OnUnlockFullVersionIAPClicked() {
        // The button stays disabled with "unlocking..." until AppFullVersionUnlockSuccess
        // re-enables it.
        if (!DebugEngine.Instance.IsUnlockedVersion()) {
            DebugEngine.Instance.PurchaseFullVersion();
            SetUnlockFullVersionIAPButtonState("unlocking...", false);
        }
    }

    private void SetUnlockFullVersionIAPButtonState(string text, bool enabled) {
        SetButtonText("UnlockFullVersionIAP", text);
        SetButtonEnabled("UnlockFullVersionIAP", enabled);
    }

    private void OnShowUnlockPopupClicked() {
        // The popup is opened through UIGetFullVersionButtonClicked, which OnEvent answers by
        // animating the unlock popup in. Once the game is unlocked, nothing happens.
        if (!DebugEngine.Instance.IsUnlockedVersion()) {
            Context.Me.EventManager.SendEvent(EventId.UIGetFullVersionButtonClicked);
        }
    }

    public override void Show(bool show) {
        base.Show(show);

        // Each time the screen is shown, the IAP button gets the current price text and is enabled
        // only while the game is locked.
        if (show) {
            var unlocked = DebugEngine.Instance.IsUnlockedVersion();
            SetUnlockFullVersionIAPButtonState(GetUnlockButtonText(), !unlocked);
        }
    }

    private void OnQuitGameClicked() {
        Application.Quit();
    }

    private void OnRateGameClicked() {
        Engine.Instance.ManageriOS.OpenRatingPage();
    }

    private void OnAchievementsClicked() {
        Engine.Instance.ManageriOS.ShowAchievements();
    }

    private void OnLeaderboardClicked() {
        Engine.Instance.ManageriOS.ShowLeaderBoard();
    }

    private GameDifficulty GetSelectedDifficulty() {
        GameDifficulty gameDifficulty = GameDifficulty.Normal;

        // The last active toggle that is on decides the result. No active toggle, or an
        // unrecognized name, gives Normal; ToggleEasy gives Easy and ToggleHard gives Hard.
        var toggles = difficultyToggleGroup.ActiveToggles();
        foreach (var toggle in toggles) {
            if (toggle != null && toggle.isOn) {
                switch (toggle.gameObject.name) {
                    case "ToggleEasy":
                        gameDifficulty = GameDifficulty.Easy;
                        break;
                    case "ToggleHard":
                        gameDifficulty = GameDifficulty.Hard;
                        break;
                    default:
                        gameDifficulty = GameDifficulty.Normal;
                        break;
                }
            }
        }

        return gameDifficulty;
    }

    private void SetGameDifficulty() {
        Context.Me.GameplayManager.SetGameDifficulty(GetSelectedDifficulty());
    }

    private void OnPeacefulClicked() {
        if (DebugEngine.Instance.IsUnlockedVersion()) {
            SetGameDifficulty();
            // The game mode is sent as its int value in the event payload. Locked builds get the
            // unlock popup instead of a new game.
            Context.Me.EventManager.SendEvent(EventId.UIStartNewGameClicked, (int)GameOverType.Peaceful);
        }
        else {
            OnShowUnlockPopupClicked();
        }
    }

    private void OnInfiniteClicked() {
        if (DebugEngine.Instance.IsUnlockedVersion()) {
            SetGameDifficulty();
            Context.Me.EventManager.SendEvent(EventId.UIStartNewGameClicked, (int)GameOverType.Infinite);
        }
        else {
            OnShowUnlockPopupClicked();
        }
    }

    private void OnFixedDaysClicked() {
        // Classic mode is not gated by the unlock state.
        SetGameDifficulty();
        Context.Me.EventManager.SendEvent(EventId.UIStartNewGameClicked, (int)GameOverType.Classic);
    }

    /// <summary>
    /// Confirming the overwrite swaps the overwrite popup for the new-game popup.
    /// </summary>
    private void OnYesNewGameClicked() {
        AnimateOverwritePopup(false);
        AnimateNewGamePopup(true);
    }

    private void OnCancelNewGameClicked() {
        AnimateOverwritePopup(false);
    }

    public override void RegisterEvents() {
        ObserveEvent(EventId.AllManagersInitialized);
        ObserveEvent(EventId.UIMainMenuOptionsPopupClosed);
        ObserveEvent(EventId.RemoteSettingsUpdated);
        ObserveEvent(EventId.AppFreeVersionUnlocked);
        ObserveEvent(EventId.UIGetFullVersionButtonClicked);
        ObserveEvent(EventId.AppFullVersionUnlockRequested);
        ObserveEvent(EventId.AppFullVersionUnlockSuccess);
        ObserveEvent(EventId.ShowDebugText);
    }

    private void ShowDebugText(string text) {
        // Debug lines are stored and shown only in the editor, TestFlight builds or debug builds;
        // elsewhere the call does nothing.
        if (UnityEngine.Application.isEditor || Engine.Instance.ManageriOS.IsATestflightBuild() || UnityEngine.Debug.isDebugBuild) {
            if (!string.IsNullOrEmpty(text)) {
                debugTextList.Add(text);
            }

            // Lines arrive one at a time, so adding the eleventh drops the oldest and keeps the
            // list at 10.
            if (debugTextList.Count > 10) {
                debugTextList.RemoveAt(0);
            }

            StringBuilder sb = new StringBuilder();
            foreach(string str in debugTextList) {
                sb.AppendLine(str);
            }

            SetText("DebugText", sb.ToString());
        }
    }

    public override void OnEvent(EventId eventId, GameEvent args) {
        switch (eventId) {
            case EventId.AllManagersInitialized: {
                // Whether Continue shows depends on a save file existing once the managers finish
                // initializing.
                bool bSaveGameAvailable = Context.Me.SaveGameManager.DoesSaveFileExist();
                ShowButton("ContinueGame", bSaveGameAvailable);
                break;
            }

            case EventId.UIMainMenuOptionsPopupClosed: {
                ShowButtons(true);
                break;
            }

            case EventId.ShowDebugText: {
                ShowDebugText(args.StringValue);
                break;
            }

            case EventId.RemoteSettingsUpdated: {
                RefreshDaysLeftText();
                RefreshGameCenterButtonsVisibility();
                break;
            }

            case EventId.AppFreeVersionUnlocked: {
                CheckIfUnlockedVersion();
                break;
            }

            case EventId.AppFullVersionUnlockRequested: {
                SetUnlockFullVersionIAPButtonState("unlocking...", false);
                break;
            }

            case EventId.AppFullVersionUnlockSuccess: {
                // The button is re-enabled either way. It shows "unlocked!" when BoolValue is true
                // and the price text otherwise, and the unlock popup closes.
                SetUnlockFullVersionIAPButtonState(args.BoolValue ? "unlocked!" : GetUnlockButtonText(), true);
                AnimateUnlockPopup(false);
                break;
            }

            case EventId.UIGetFullVersionButtonClicked: {
                AnimateUnlockPopup(true);
                break;
            }
        }
    }

    private void CheckIfUnlockedVersion() {
        bool unlocked = DebugEngine.Instance.IsUnlockedVersion();

        GameObject infiniteGO = GetButtonGO("Infinite");
        GameObject peacefulGO = GetButtonGO("Peaceful");

        Utils.FindGameObject(infiniteGO, "BuyFullVersionText").SetActive(!unlocked);
        Utils.FindGameObject(peacefulGO, "BuyFullVersionText").SetActive(!unlocked);
        
        ShowButton("GetFullVersionNewGamePopup", !unlocked);
        ShowButton("UnlockFullVersionMainMenu", !unlocked);
        ShowButton("UnlockFullVersionIAP", !unlocked);

        difficultyLockedGo.SetActive(!unlocked);

        // While locked, the difficulty toggles cannot be changed and Normal is forced on. Once
        // unlocked, Hard becomes the default choice.
        toggleNormalGo.GetComponent<Toggle>().interactable = unlocked;
        toggleHardGo.GetComponent<Toggle>().interactable = unlocked;

        toggleNormalGo.GetComponent<Toggle>().isOn = !unlocked;
        toggleHardGo.GetComponent<Toggle>().isOn = unlocked;

        SetUnlockFullVersionIAPButtonState(GetUnlockButtonText(), !unlocked);

        RectTransform popupRt = newGamePopupGo.GetComponent<RectTransform>();
        // Only the height changes: 440 while locked, 380 once unlocked.
        popupRt.sizeDelta = new Vector2(popupRt.sizeDelta.x, !unlocked ? 440f : 380f);

        RefreshDaysLeftText();
    }

    private string GetUnlockButtonText() {
        var unlockPriceStr = DebugEngine.Instance.GetUnlockIAPPriceString();
        return string.Format("unlock {0}", unlockPriceStr);
    }

    private void RefreshDaysLeftText() {
        // Rewrites both FixedDays texts when the stored value is zero or below, as the initial -1
        // is, or when DebugEngine reports a different count. For example, 30 gives "30 days".
        if (lastDaysLeftSet <= 0 || lastDaysLeftSet != DebugEngine.Instance.GetDaysLeftToWin()) {
            lastDaysLeftSet = DebugEngine.Instance.GetDaysLeftToWin();

            SetButtonText("FixedDays", string.Format("{0} days", lastDaysLeftSet));

            GameObject descritpionGO = Utils.FindGameObject(GetButtonGO("FixedDays"), "FixedDaysDescription");
            descritpionGO.GetComponent<Text>().text = string.Format("survive {0} in-game days and nights", lastDaysLeftSet);
        }
    }

    #endregion

    private void OnContinueGameClicked() {
        Context.Me.EventManager.SendEvent(EventId.UIResumeGameClicked);
    }

    private void OnOptionsClicked() {
        // Options hides the menu buttons; UIMainMenuOptionsPopupClosed brings them back through
        // ShowButtons(true).
        ClosePopups();
        ShowButtons(false);
        Context.Me.EventManager.SendEvent(EventId.UIMainMenuOptionsClicked);
    }

    private void ShowButtons(bool show) {
        bool bSaveGameAvailable = Context.Me.SaveGameManager.DoesSaveFileExist();
        // Continue needs both show and an existing save file.
        ShowButton("ContinueGame", show && bSaveGameAvailable);

        ShowButton("Start", show);
        ShowButton("Options", show);
        ShowButton("RateGame", show);

        // QuitGame is left untouched on mobile, where Initialize already hid it.
        if (Utils.IsEditorOrNonMobilePlatform()) {
            ShowButton("QuitGame", show);
        }

        ShowButton("Achievements", show && ShouldShowGameCenterAchievementButton());
        ShowButton("LeaderBoard", show && ShouldShowGameCenterLeaderboardButton());
    }

    private bool ShouldShowGameCenterAchievementButton() {
        //Need more UI space
        if (Application.platform == RuntimePlatform.Android) {
            return false;
        }

        // Otherwise the button shows when DebugEngine's flag is set or the build is a TestFlight
        // build, and only on mobile platforms.
        return (DebugEngine.Instance.showAchievementsButton || Engine.Instance.ManageriOS.IsATestflightBuild()) && Utils.IsMobilePlatform();

    }

    private bool ShouldShowGameCenterLeaderboardButton() {
        //Need more UI space
        if (Application.platform == RuntimePlatform.Android) {
            return false;
        }
        return (DebugEngine.Instance.showLeaderboardButton || Engine.Instance.ManageriOS.IsATestflightBuild()) && Utils.IsMobilePlatform();
    }

    private void ClosePopups() {
        // Only popups that are currently active are faded out.
        if (overwritePopupGo.activeSelf) {
            AnimateOverwritePopup(false);
        }
        
        if (newGamePopupGo.activeSelf) {
            AnimateNewGamePopup(false);
        }

        if (unlockFullVersionPopupGo.activeSelf) {
            AnimateUnlockPopup(false);
        }
    }

    private void OnStartClicked() {
        bool bSaveGameAvailable = Context.Me.SaveGameManager.DoesSaveFileExist();

        // An existing save asks for overwrite confirmation first; otherwise the new-game popup
        // opens directly.
        if (bSaveGameAvailable) {
            AnimateOverwritePopup(true);
        }
        else {
            AnimateNewGamePopup(true);
        }
    }

    private void AnimateOverwritePopup(bool show) {
        if (show) {
            // Closing the other popups first keeps only one visible. ShowOverwritePopup is handed
            // to TweenUtils as the callback that switches the object on or off.
            ClosePopups();
        }

        TweenUtils.AnimateFadeInOut(show, ref overwritePopupSequence, overwritePopupGo, ShowOverwritePopup);
    }

    private void ShowOverwritePopup(bool show) {
        overwritePopupGo.SetActive(show);
    }

    private void AnimateNewGamePopup(bool show) {
        if (show) {
            ClosePopups();
        }

        TweenUtils.AnimateFadeInOut(show, ref newGamePopupSequence, newGamePopupGo, ShowNewGamePopup);
    }

    private void ShowNewGamePopup(bool show) {
        newGamePopupGo.SetActive(show);
    }

    private void AnimateUnlockPopup(bool show) {
        if (show) {
            ClosePopups();
        }

        TweenUtils.AnimateFadeInOut(show, ref unlockPopupSequence, unlockFullVersionPopupGo, ShowUnlockPopup);
    }

    private void ShowUnlockPopup(bool show) {
        unlockFullVersionPopupGo.SetActive(show);
    }
}
