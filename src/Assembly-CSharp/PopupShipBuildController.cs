/*
 * Runs the popup for supplying the final ship. It has one button each for food, wood and stone,
 * and one text box per resource showing the delivered amount against the required amount. Each
 * button sends an event adding 5 of its resource to the ship, then rereads both amounts from the
 * ship manager for that resource's text. The texts are first filled when the game starts. The
 * popup opens when the ship or its progress holder is tapped, and closes on a ground tap or once
 * the ship is built.
 */
using UnityEngine;

public class PopupShipBuildController : PopupControllerBase
{

    public override void Initialize()
    {
        //  button callbacks
        AddButtonHandler("ShipFood", OnAddFood);
        AddButtonHandler("ShipWood", OnAddWood);
        AddButtonHandler("ShipStone", OnAddStone);

        // Text boxes must be registered here before SetResourceText can write to them; SetText
        // skips names that were never registered.
        RegisterTextBox("ShipFoodText");
        RegisterTextBox("ShipWoodText");
        RegisterTextBox("ShipStoneText");

        AddButtonHandler("Exit", ClosePopup);
    }

    private void OnGameStarted()
    {
        SetResourceText(ResourceType.Food);
        SetResourceText(ResourceType.Wood);
        SetResourceText(ResourceType.Stone);
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.GameStarted);

        // when the ground is tapped, hide thiss controller
        ObserveEvent(EventId.GroundTapped);

        // when the ship is tapped, show this controller
        ObserveEvent(EventId.FinalShipTapped);

        // when the progress holder is clicked, show this controller
        ObserveEvent(EventId.UIFinalShipProgressClicked);

        // when build ship is pressed, hide
        ObserveEvent(EventId.FinalShipBuilt);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.GameStarted:
                OnGameStarted();
                break;

            case EventId.GroundTapped:
            case EventId.FinalShipBuilt:
                ClosePopup();
                break;
            case EventId.FinalShipTapped:
            case EventId.UIFinalShipProgressClicked:
                Show(true);
                break;
        }
    }

    private void ClosePopup()
    {
        Show(false);
    }

    private void SetResourceText(ResourceType type)
    {
        int res = Context.Me.FinalShipManager.GetCurResource(type);
        int resC = Context.Me.FinalShipManager.GetCostResource(type);

        // For example, 10 wood delivered against a cost of 40 shows "10/40".
        SetText(GetResourceTextbox(type), string.Format("{0}/{1}", res, resC));
    }

    private string GetResourceTextbox(ResourceType resourceType)
    {
        // Maps each of the three ship resources to the text box registered in Initialize; any
        // other type gets no box name.
        string retVal = string.Empty;
        switch (resourceType)
        {
            case ResourceType.Food:
                retVal = "ShipFoodText";
                break;
            case ResourceType.Wood:
                retVal = "ShipWoodText";
                break;
            case ResourceType.Stone:
                retVal = "ShipStoneText";
                break;
        }

        return retVal;
    }

    private void OnAddStone()
    {
        // The amount is read back from the manager afterwards, so the text shows what the ship
        // holds rather than adding 5 locally.
        Context.Me.EventManager.SendEvent(EventId.AddResourceToFinalShip, 5, ResourceType.Stone);
        SetResourceText(ResourceType.Stone);
    }

    private void OnAddWood()
    {
        Context.Me.EventManager.SendEvent(EventId.AddResourceToFinalShip, 5, ResourceType.Wood);
        SetResourceText(ResourceType.Wood);
    }

    private void OnAddFood()
    {
        Context.Me.EventManager.SendEvent(EventId.AddResourceToFinalShip, 5, ResourceType.Food);
        SetResourceText(ResourceType.Food);
    }
}
