/*
 * Runs the main build bar, whose buttons announce requests to train villagers, warriors or
 * archers, or to build, each as its own event. At startup it shows each unit's cost on its button
 * and records the villager button's original image alpha. Archers depend on the unlocked version:
 * while locked, the button is dimmed and a click sends a notification instead of the train event.
 * Unlock events undim the button. A tutorial event makes the villager button pulse; when the event
 * is cleared, the tween stops and the recorded alpha is restored.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopupMainBuildController : PopupControllerBase
{
    /// <summary>
    /// Original alpha of the villager button image. It is read once in Initialize and written back
    /// when the tutorial pulse stops, since the pulse drives alpha up to 1.
    /// </summary>
    private float buttonAlpha = 0f;

    public override void Initialize()
    {
        AddButtonHandler("Villager", OnVillagerClicked);
        AddButtonHandler("Warrior", OnWarriorClicked);
        AddButtonHandler("Building", OnBuildingClicked);
        AddButtonHandler("Archer", OnArcherClicked);

        UIUtils.ShowCosts(GetButtonGO("Villager"), BaseVO.GetVO<EntityVO>("charVillager").CostId);
        UIUtils.ShowCosts(GetButtonGO("Warrior"), BaseVO.GetVO<EntityVO>("charWarrior").CostId);
        UIUtils.ShowCosts(GetButtonGO("Archer"), BaseVO.GetVO<EntityVO>("charArcherWoman").CostId);

        // Read before any tween runs, so it captures the designed alpha rather than a mid-pulse
        // value.
        buttonAlpha = GetButtonGO("Villager").GetComponent<Image>().color.a;

        CheckIfUnlocked();
    }

    private void CheckIfUnlocked()
    {
        // Only the archer icon and label are dimmed; for example, alpha is 0.5 while locked and 1
        // once unlocked. The button image keeps its colour, and clicks still reach
        // OnArcherClicked.
        float alphaValue = (!DebugEngine.Instance.IsUnlockedVersion() ? 0.5f : 1f);
        Color color = Color.white;
        color.a = alphaValue;

        GameObject archerButton = GetButtonGO("Archer");
        Image icon = Utils.FindGameObject(archerButton, "Icon").GetComponent<Image>();
        Text text = Utils.FindGameObject(archerButton, "Text").GetComponent<Text>();

        icon.color = color;
        text.color = color;
    }

    private void OnArcherClicked()
    {
        if (DebugEngine.Instance.IsUnlockedVersion())
        {
            Context.Me.EventManager.SendEvent(EventId.ArcherButtonClicked);
        }
        else
        {
            Context.Me.EventManager.SendEvent(EventId.ShowNotificationText, "Unlock full version to train Archers!");
        }
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.TutorialVillagerStepShown);
        ObserveEvent(EventId.AppFreeVersionUnlocked);
        ObserveEvent(EventId.AppFullVersionUnlockSuccess);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.AppFreeVersionUnlocked:
            case EventId.AppFullVersionUnlockSuccess:
                CheckIfUnlocked();
                break;
            case EventId.TutorialVillagerStepShown:
                bool isActive = args.BoolValue;
                GameObject villagerButtonGo = GetButtonGO("Villager");
                if (isActive)
                {
                    // Fades to full opacity over 0.5 seconds and back, looping endlessly (-1
                    // loops, yoyo) until DOKill below stops it.
                    villagerButtonGo.GetComponent<Image>()
                        .DOFade(1f, 0.5f)
                        .SetLoops(-1, LoopType.Yoyo)
                        .SetEase(DG.Tweening.Ease.InOutSine);
                }
                else
                {
                    Image image = villagerButtonGo.GetComponent<Image>();
                    // Killing the tween leaves the image at whatever alpha it had mid-fade, so the
                    // stored alpha is written back afterwards.
                    image.DOKill();
                    Color color = image.color;
                    color.a = buttonAlpha;
                    image.color = color;
                }
                break;
        }
    }

    private void ClosePopup()
    {
        Show(false);
    }

    public override void Show(bool show)
    {
        base.Show(show);
    }        

    private void OnBuildingClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.BuildingButtonClicked);
    }

    private void OnWarriorClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.WarriorButtonClicked);
    }

    private void OnVillagerClicked()
    {
        Context.Me.EventManager.SendEvent(EventId.VillagerButtonClicked);
    }
}
