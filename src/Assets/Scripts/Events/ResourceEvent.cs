/*
 * Declares its own ResourceType, hiding the base property; code reading through a GameEvent
 * reference sees the base value instead.
 */
using UnityEngine;

public class ResourceEvent : GameEvent
{
    public ResourceType ResourceType { get; private set; }
    public int ResourceAmount { get; private set; }

    public void SetParams(Entity entity, ResourceType resourceType, int amount)
    {
        this.Entity = entity;
        ResourceType = resourceType;
        ResourceAmount = amount;
    }
}
