/*
 * Payload pairing an entity with its new target, which is null when cleared.
 */
using UnityEngine;

public class TargetSetEvent : GameEvent
{
    public Entity Target { get; private set; }

    public void SetParams(Entity entity, Entity target)
    {
        this.Entity = entity;
        this.Target = target;
    }
}
