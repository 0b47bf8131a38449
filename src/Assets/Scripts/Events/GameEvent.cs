/*
 * Base event payload: one entity plus a set of loosely typed value slots that senders fill and
 * receivers read by convention. Subclasses add typed fields through their own SetParams.
 */
using UnityEngine;

public class GameEvent
{
    public GameEvent()
    {
    }

    public GameEvent(Entity entity)
    {
        this.Entity = entity;
    }

    public Entity Entity { get; set; }
    /// <summary>
    /// Holds arbitrary non-entity data; entities belong in Entity.
    /// </summary>
    public object Cookie { get; set; }
    public int IntValue { get; set; }
    public string StringValue { get; set; }
    public bool BoolValue { get; set; }
    public Vector3 Vector3Value { get; set; }
    public ResourceType ResourceType { get; set; }
    public GameViewType GameViewType { get; set; }

    //
    // Helper functions
    //
    public void SetEntity(Entity entity)
    {
        this.Entity = entity;
    }

    public void SetCookie(object cookie)
    {
        // Did you use the wrong method to set entity? sigh....
        if(cookie is Entity)
        {
            // This only logs; the entity is still stored as the cookie.
            Debug.LogErrorFormat("Entity set to cookie object: Investigate! Expected: Set Entity using SetEntity().");
        }

        Cookie = cookie;
    }

    public void SetIntValue(int value)
    {
        IntValue = value;
    }

    /// <summary>
    /// Returns every slot here to its default so an instance can be refilled; fields declared by
    /// subclasses are not cleared.
    /// </summary>
    public void Reset()
    {
        Entity = null;
        Cookie = null;
        IntValue = 0;
        StringValue = null;
        BoolValue = false;
        Vector3Value = Vector3.zero;
        ResourceType = ResourceType.Nothing;
        GameViewType = GameViewType.TopDownView;
    }

    public void SetStringValue(string value)
    {
        StringValue = value;
    }

    public void SetBoolValue(bool value)
    {
        BoolValue = value;
    }

    public void SetVector3Value(Vector3 value)
    {
        Vector3Value = value;
    }

    public void SetResourceType(ResourceType resourceType)
    {
        ResourceType = resourceType;
    }

    public void SetGameViewType(GameViewType gameViewType)
    {
        GameViewType = gameViewType;
    }
}
