/// <summary>
/// The kind of entity to create; PlayVFX asks EntityFactory for VFX.
/// </summary>
public enum EntityType {
    Building,
    Character,
    Projectile,
    VFX
}
