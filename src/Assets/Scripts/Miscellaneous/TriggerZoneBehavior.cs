/*
 * Reports entities entering and leaving this trigger collider as events tagged with triggerZoneId.
 */
using UnityEngine;

public class TriggerZoneBehavior : MonoBehaviour {

    public string triggerZoneId;

    void OnTriggerEnter(Collider other)
    {
        // The EntityRef is read from the root transform, so colliders on child objects still map
        // to their entity; invalid or dead entities raise no event.
        EntityRef otherER = other.gameObject.transform.root.GetComponent<EntityRef>();
        if (otherER != null && EntityUtils.IsValidAndAlive(otherER.Entity))
        {
            Context.Me.EventManager.SendEvent(EventId.TriggerZoneEntered, otherER.Entity, triggerZoneId);
        }
    }


    void OnTriggerExit(Collider other)
    {
        EntityRef otherER = other.gameObject.transform.root.GetComponent<EntityRef>();
        if (otherER != null && EntityUtils.IsValidAndAlive(otherER.Entity))
        {
            Context.Me.EventManager.SendEvent(EventId.TriggerZoneExited, otherER.Entity, triggerZoneId);
        }
    }

    void OnTriggerStay(Collider other)
    {
    }
}
