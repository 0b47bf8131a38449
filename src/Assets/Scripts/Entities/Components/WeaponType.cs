/// <summary>
/// Weapon kinds, with None first so that it is the default value 0.
/// </summary>
public enum WeaponType
{
    None,
    Melee,
    Projectile,
    ProjectileNoAnim
}
