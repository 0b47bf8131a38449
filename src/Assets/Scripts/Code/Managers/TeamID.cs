/// <summary>
/// The team an entity belongs to, read and set through entity.TeamId.
/// </summary>
public enum TeamID {
    Friendly,
    FriendlyNeutral,
    Enemy,
    Neutral,
    Hostile
}
