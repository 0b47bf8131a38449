/// <summary>
/// Mutable holder of a resource type and an amount; the parameterless constructor starts it at
/// ResourceType.Nothing with amount 0, which Reset also restores, while Set overwrites both at
/// once.
/// </summary>
public class ResourceObject
{
    public ResourceObject()
    {
        Reset();
    }

    public ResourceObject(ResourceType resourceType, int amount)
    {
        Set(resourceType, amount);
    }

    public ResourceType ResourceType { get; private set; }
    public int Amount { get; private set; }

    public void Set(ResourceType resourceType, int amount)
    {
        ResourceType = resourceType;
        Amount = amount;
    }

    public void Reset()
    {
        ResourceType = ResourceType.Nothing;
        Amount = 0;
    }
}
