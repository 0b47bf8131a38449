/*
 * Component with no state or behaviour of its own.
 */
using UnityEngine;

public class EntityDebugInfoComponent : EntityComponentBase
{
    public EntityDebugInfoComponent()
    {
    }
}
