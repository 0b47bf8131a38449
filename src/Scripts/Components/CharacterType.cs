/// <summary>
/// Character kinds; EntityUtils matches Player, Villager, Warrior and Enemy against the
/// CharacterComponent.
/// </summary>
public enum CharacterType
{
    Nothing,
    Player,
    Villager,
    Warrior,
    Enemy,
    BountyHunter,
    Monster
}
