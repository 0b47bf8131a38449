/*
 * Build-menu popup that turns a button press into a create-building request for the selected empty
 * site. Selecting an entity whose building type is EmptySite stores it and shows the popup; a
 * building button sends the site with the building id and closes the popup; Cancel or a ground tap
 * closes it. Hiding clears the stored site, so it is set only while the popup is shown.
 */
using UnityEngine;
using DG.Tweening;

public class PopupBuildController : PopupControllerBase
{
    private Entity lastSelectedEmptySite;

    public override void Initialize()
    {
        lastSelectedEmptySite = null;

        AddButtonHandler("House", OnHouse);
        AddButtonHandler("Barracks", OnBarracks);
        AddButtonHandler("ArcherTower", OnArcherTower);
        AddButtonHandler("Farm", OnFarm);
        AddButtonHandler("Tree", OnTree);
        AddButtonHandler("Lumberyard", OnLumberyard);
        AddButtonHandler("Mill", OnMill);
        AddButtonHandler("GoldMine", OnGoldMine);
        AddButtonHandler("GoldMiningCamp", OnGoldMiningCamp);
        AddButtonHandler("Cancel", ClosePopup);
		// Cost labels are filled once at initialization from each building's data, for these five
		// buttons only.
		UIUtils.ShowCosts(GetButtonGO("House"), BaseVO.GetVO<EntityVO>("bldHouse").CostId);
        UIUtils.ShowCosts(GetButtonGO("ArcherTower"), BaseVO.GetVO<EntityVO>("bldArcherTower").CostId);
        UIUtils.ShowCosts(GetButtonGO("Farm"), BaseVO.GetVO<EntityVO>("bldFarm").CostId);
		UIUtils.ShowCosts(GetButtonGO("Tree"), BaseVO.GetVO<EntityVO>("bldTree").CostId);
		UIUtils.ShowCosts(GetButtonGO("GoldMine"), BaseVO.GetVO<EntityVO>("bldGoldMine").CostId);
    }

    private void OnGoldMiningCamp() => OnBuildingClicked("bldGoldMiningCamp");
    private void OnGoldMine() => OnBuildingClicked("bldGoldMine");
    private void OnMill() => OnBuildingClicked("bldMill");
    private void OnLumberyard() => OnBuildingClicked("bldLumberyard");
    private void OnTree() => OnBuildingClicked("bldTree");
    private void OnFarm() => OnBuildingClicked("bldFarm");
    private void OnArcherTower() => OnBuildingClicked("bldArcherTower");
    private void OnBarracks() => OnBuildingClicked("bldBarracks");
	private void OnHouse() => OnBuildingClicked("bldHouse");

    private void OnBuildingClicked(string uid)
    {
        // The event must go out before Show(false), because hiding clears lastSelectedEmptySite.
        Context.Me.EventManager.SendEvent(EventId.UIBuildingCreateButtonClicked, lastSelectedEmptySite, uid);
        Show(false);
    }

    public override void RegisterEvents()
    {
        ObserveEvent(EventId.EntitySelected);
        ObserveEvent(EventId.GroundTapped);
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            case EventId.EntitySelected:
                // Only empty sites open the popup; other selections leave the popup and the stored
                // site as they are.
                if (args.Entity.Has<BuildingComponent>() && args.Entity.Get<BuildingComponent>().BuildingType == BuildingType.EmptySite)
                {
                    lastSelectedEmptySite = args.Entity;
                    Show(true);
                }
                break;

            case EventId.GroundTapped:
                ClosePopup();
                break;
        }

    }

    void ClosePopup()
    {
        if ( IsVisible )
            Show(false);
    }

    public override void Show(bool show)
    {
        base.Show(show);
        // Sent on every call, even when base.Show returns early because nothing changed, and
        // before the site is cleared, so listeners get the site on hide too.
        Context.Me.EventManager.SendEvent(EventId.UIBuildingCreatePopupShown, lastSelectedEmptySite, show);

        if (show == false && lastSelectedEmptySite != null)
        {
            lastSelectedEmptySite = null;
        }
    }
}
