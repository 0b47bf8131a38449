/*
 * Turns animation event strings into game events for the entity whose EntityRef sits on this
 * object's root transform. The first matching check wins, so their order decides routing: a name
 * like AttackVFX goes to the attack event, not the VFX one.
 */
using UnityEngine;

public class AnimationEventObject : MonoBehaviour {

	const string ATTACK = "Attack";
	const string SPECIAL_ATTACK = "SpecialAttack";

	const string CAMERA_SHAKE_KEY = "CamShake";
	const string CUSTOM_CHARACTER_EVENT = "CustomEvent";
	const string VILLAGER_EVENT = "Villager";
	const string PLAY_FX_KEY = "VFX";
	const string PLAY_SFX_KEY = "SFX";

	public void OnAnimationEvent(string eventName)
    {
		var entityRef = gameObject.transform.root.GetComponent<EntityRef>();

		if (eventName.StartsWith(ATTACK))
		{
			Context.Me.EventManager.SendEvent(EventId.AnimationEventAttackReceived, entityRef.Entity);
		}
		else if (eventName.StartsWith(SPECIAL_ATTACK))
		{
			Context.Me.EventManager.SendEvent(EventId.AnimationEventSpecialAttackReceived, entityRef.Entity);
		}
		else if (eventName.StartsWith(VILLAGER_EVENT))
		{
			Context.Me.EventManager.SendEvent(EventId.VillagerAnimationEventReceived, entityRef.Entity, eventName);
		}
		else if (eventName.Contains(PLAY_FX_KEY))
		{
			var FXId = eventName.Split('|')[1];
			var locatorId = eventName.Split('|')[2];
			// The event object comes from CookieManager and is refilled here before sending.
			AnimationVFXReceivedEvent animationVFXReceivedEvent = Context.Me.CookieManager.AnimationVFXReceivedEvent;
			animationVFXReceivedEvent.SetEntity(entityRef.Entity);
			animationVFXReceivedEvent.VFXId = FXId;
			animationVFXReceivedEvent.LocatorId = locatorId;
			Context.Me.EventManager.SendEvent(EventId.AnimationEventVFXReceived, animationVFXReceivedEvent);
		}
		else if (eventName.StartsWith(PLAY_SFX_KEY))
		{
			Context.Me.EventManager.SendEvent(EventId.AnimationEventSFXReceived, entityRef.Entity, eventName);
		}


    }
}
