/*
 * Stores a building's type, data object, targetable flag and grid cell; the type and cell change
 * only through SetBuildingType and SetGridPosition.
 */
using UnityEngine;

public class BuildingComponent : EntityComponentBase
{
    public BuildingComponent()
    {
        // Both stay -1 until SetGridPosition is called.
        Row = -1;
        Col = -1;
    }

    public BuildingType BuildingType
    {
        get;
        private set;
    }

    public EntityVO DataVO
    {
        get;
        set;
    }

    public bool IsTargetable
    {
        get;
        set;
    }

    public int Row
    {
        get;
        private set;
    }

    public int Col
    {
        get;
        private set;
    }

    public void SetBuildingType(BuildingType buildingType)
    {
        BuildingType = buildingType;
    }

    public void SetGridPosition(int row, int col)
    {
        Row = row;
        Col = col;
    }
}
