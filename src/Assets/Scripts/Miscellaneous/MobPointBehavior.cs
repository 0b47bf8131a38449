/*
 * Data-only component holding an entity, its type id, team, respawn timer and premium flag.
 */
using UnityEngine;

public class MobPointBehavior : MonoBehaviour {

    public Entity Entity;
    public string EntityTypeId;
    public TeamID TeamId;
    public float respawnTimer = 0.0f;
    public bool isPremium = false;
}
