/*
 * Shows floating numbers over entities when resources change or damage is taken. OnEvent turns
 * each event into a signed value, and ShowFloatText places a pooled text object at the entity's
 * screen position and plays a fade-and-rise tween. Texts for the same entity that arrive close
 * together stack downward and start later, using a shared entity cache that DoUpdate clears 0.5
 * seconds after it was set. DoUpdate also counts down each text's four-second lifetime and returns
 * expired wrappers to the pool for reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Extensions = Beebyte.Obfuscator.Extensions;
using DG.Tweening;

public class ScreenFlyTextController  : ScreenControllerBase
{	
	/// <summary>
	/// Texts currently on screen; each stays here until its Timer runs out in UpdateFlyText.
	/// </summary>
	private List<FlyTextWrapper> flyTextList;
	/// <summary>
	/// Hidden wrappers kept for reuse, so ShowFloatText instantiates the prefab only when this is
	/// empty.
	/// </summary>
	private Stack<FlyTextWrapper> flyTextPool;

	/// <summary>
	/// Entity that got the most recent text; together with lastOffsetCache it stacks successive
	/// texts for one entity.
	/// </summary>
	private Entity lastEntityCache;
	private float lastEntityResetTimer;
	private int lastOffsetCache;

	public override void Initialize ()
	{
		base.Initialize();
		flyTextList = new List<FlyTextWrapper>();
		flyTextPool = new Stack<FlyTextWrapper>();
		lastEntityCache = null;
		lastOffsetCache = 0;
		lastEntityResetTimer = 0;
		
		Show (true);
	}
	
	public override void RegisterEvents()
	{
		ObserveEvent(EventId.ResourceDeltaChanged);
		ObserveEvent(EventId.EntityDamaged);
	}
	public override void DoUpdate (float dt)
	{		
		// Iterates backwards because UpdateFlyText may remove the item at index i, which in a
		// forward loop would skip the following element.
		for (int i = flyTextList.Count - 1; i >= 0; i--)
		{
			var flyText = flyTextList[i];
			UpdateFlyText(flyText, dt, i);
		}

		// Clear entity cache on time since replacing cache total resets thing on
		// players which are considered individual entities.
		if (lastEntityResetTimer > 0)
		{
			lastEntityResetTimer -= dt;
			if (lastEntityResetTimer <= 0)
			{
				lastEntityCache = null;
				lastOffsetCache = 0;
				lastEntityResetTimer = 0;
			}
		}
	}
	
	public override void Destroy()
	{
		for (int i = 0; i < flyTextList.Count; i++)
		{
			var flyText = flyTextList[i];
			flyText.Reset();
			GameObject.Destroy(flyText.FlyTextGO);
		}
		flyTextList.Clear();
		flyTextPool.Clear();
		base.Destroy();
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		Entity entity = args.Entity;
		switch(eventId)
		{
			case EventId.ResourceDeltaChanged:
			{
				// A zero delta is skipped, so no "0" text appears.
				if (entity != null && args.IntValue != 0)
					ShowFloatText(args.IntValue, entity, true, args.ResourceType);
				break;
			}
			case EventId.EntityDamaged:
			{
				if (entity != null)
				{
					DamageReceivedEvent dmgEvent = args as DamageReceivedEvent;
					// Damage is cast to int, which truncates any fraction (12.7 becomes 12), and
					// negated so it displays as "-12".
					ShowFloatText(-(int)dmgEvent.Damage, entity, false);
				}
				break;
			}
		}
	}

	private void ShowFloatText(int value, Entity entity, bool isResourceText, ResourceType resourceType = ResourceType.Nothing)
	{
		// A new entity restarts the stack at offset 0 and arms the 0.5 s reset; further texts for
		// the same entity only bump the offset and do not extend that timer.
		if (lastEntityCache != entity)
		{
			lastEntityCache = entity;
			lastOffsetCache = 0;
			lastEntityResetTimer = 0.5f;
		}
		else
		{
			lastOffsetCache++;
		}

		GameObject newObj;
		FlyTextWrapper flyText;
		if(flyTextPool.Count <= 0)
		{
			var prefab = Context.Me.AssetManager.GetPrefab(Constants.RESOURCES_UI, "FlyText");
			newObj = GameObject.Instantiate(prefab);
			var text = Utils.FindGameObject(newObj, "Text").GetComponent<Text>();
			var image = Utils.FindGameObject(newObj, "Image").GetComponent<Image>();
			
			flyText = new FlyTextWrapper();
			flyText.FlyTextGO = newObj;
			flyText.FlyText = text;
			flyText.FlyImage = image;
		}
		else
		{
			flyText = flyTextPool.Pop();
			newObj = flyText.FlyTextGO;
		}

		newObj.SetActive (true);
		newObj.transform.SetParent (ScreenGO.transform, false);
		// Positive values get an explicit plus, negatives already carry their minus sign, and zero
		// shows without a sign.
		flyText.FlyText.text = string.Format("{0}{1}", value>0 ? "+" : string.Empty, value);

		if(isResourceText)
		{
			flyText.FlyImage.sprite = Context.Me.ResourceManager.GetResourceIcon(resourceType);
		}
		else
		{
			flyText.FlyImage.sprite = null;
		}

		// Each stacked text sits 40 units below the previous one, so the third text for one entity
		// (offset 2) is placed 80 below the entity's screen point.
		var offset = new Vector2(0, lastOffsetCache * -40f);
		Utils.SetScreenPosFromWorldPos(newObj, ScreenRootGO, entity.Position, offset);
		
		// Lifetime in seconds that UpdateFlyText counts down; once it expires the object is hidden
		// and pooled whatever state its tween is in.
		flyText.Timer = 4;

		if(flyText.Sequence != null)
		{
			flyText.Sequence.Kill(true);
		}

		Sequence s;
		flyText.Sequence = s = DOTween.Sequence();
		// Read after positioning, so the 140-unit rise starts from the placed spot.
		var floatTextStartY = newObj.transform.position.y;
		newObj.GetComponent<CanvasGroup>().alpha = 0;
		// Stacked texts are staggered by 0.2 s per step. For example, offset 2 waits 0.4 s, fades
		// in over 0.5 s, waits 0.2 s and fades out over 2 s, and its rise begins when the fade-in
		// ends.
		var offsetTime = lastOffsetCache * 0.2f;
		var lifeTime = 2f;
		s.AppendInterval(offsetTime);
		s.Append(newObj.GetComponent<CanvasGroup>().DOFade(1, 0.5f).SetEase(Ease.OutQuart));
		s.Append(newObj.GetComponent<CanvasGroup>().DOFade(0, lifeTime).SetDelay(0.2f).SetEase(Ease.OutQuart));
		s.Insert(offsetTime + 0.5f, newObj.transform.DOMoveY(floatTextStartY + 140, lifeTime).SetEase(Ease.OutQuart));

		s.Play();

		flyTextList.Add (flyText);
	}
	
	/// <summary>
	/// Hides and pools a wrapper once its Timer reaches zero; index must be the wrapper's current
	/// position in flyTextList, which the backward loop in DoUpdate provides.
	/// </summary>
	private void UpdateFlyText (FlyTextWrapper wrapper, float dt, int index)
	{
		if (wrapper.Timer > 0)
		{
			wrapper.Timer -= dt;
			if (wrapper.Timer <= 0)
			{
				wrapper.Reset();
				flyTextPool.Push(wrapper);
				flyTextList.RemoveAt (index);
			}
		}
	}
	
	/// <summary>
	/// Holds one fly text's object, its Text and Image children, its remaining lifetime and its
	/// running tween.
	/// </summary>
	private class FlyTextWrapper
	{
		public GameObject FlyTextGO {
			get;
			set;
		}
		
		public Text FlyText {
			get;
			set;
		}
		
		public Image FlyImage {
			get;
			set;
		}
		
		public float Timer {
			get;
			set;
		}
		
		public Sequence Sequence {
			get;
			set;
		}

		/// <summary>
		/// Hides the object and clears its text, icon and tween reference, so a wrapper popped from
		/// the pool starts blank.
		/// </summary>
		public void Reset()
		{
			if(FlyTextGO != null)
			{
				FlyTextGO.SetActive(false);
				FlyText.text = string.Empty;
				FlyImage.sprite = null;
				Sequence = null;
			}
		}
		
	}
}
