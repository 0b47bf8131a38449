/// <summary>
/// Building kinds. Nothing is 0, the default, and is what TryGetBuildingType gives for
/// non-buildings.
/// </summary>
public enum BuildingType
{
    Nothing,
    EmptySite,
    TownCenter,
    House,
    Barracks,
    BaseTurret,
    Farm,
    Tree,
    GoldMine,
    SpawnPoint,
    Lumberyard,
    Mill,
    GoldMiningCamp
}
