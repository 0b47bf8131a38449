/*
 * Plain holder for a player's base, first turret and spawn GameObjects.
 */
using UnityEngine;

public class PlayerBase
{
    public GameObject BasePoint { get; set; }
    public GameObject Turret1Point { get; set; }
    public GameObject SpawnPoint { get; set; }
}
