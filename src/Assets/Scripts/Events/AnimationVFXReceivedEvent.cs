/*
 * Event payload carrying a VFX id and a locator id.
 */
using UnityEngine;

public class AnimationVFXReceivedEvent : GameEvent
{
    public string VFXId { get; set; }
    public string LocatorId { get; set; }
}
