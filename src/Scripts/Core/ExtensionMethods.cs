/*
 * Extensions that read the entity stored under Constants.VAR_ENTITY on a NodeCanvas blackboard,
 * giving null for a null blackboard, and that reset a transform's local pose.
 */
using NodeCanvas.Framework;
using UnityEngine;

public static class ExtensionMethods
{
    public static Entity GetEntity(this IBlackboard blackboard)
    {
        if (blackboard == null)
        {
            return null;
        }
        return blackboard.GetValue<Entity>(Constants.VAR_ENTITY);
    }

    public static void Reset(this Transform transform)
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
}
