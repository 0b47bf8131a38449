/*
 * Keeps three resource amounts, Food, Wood and Stone, each with its own maximum; Stone is stored
 * in the Gold-named properties. Every amount change goes through SetResource, which clamps to zero
 * and the maximum and broadcasts the new amount and the actual delta. Maximums come from
 * DebugEngine values times a multiplier, and they rise or fall as resource buildings are
 * initialized or die. Costs and rewards are CostVO rows looked up by id, with their Gold column
 * applied to Stone. Save and Load exchange the six values in one fixed order.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceManager : ManagerBase, ISaveable
{
	// CONSTANTS ============================================================
	private float RESOURCE_PER_SECOND = 0.5f;

	// PROPERTIES ===========================================================
	public int ResourceGold { get; private set; }
	public int ResourceFood { get; private set; }
	public int ResourceWood { get; private set; }

	public int ResourceGoldMax { get; private set; }
	public int ResourceFoodMax { get; private set; }
	public int ResourceWoodMax { get; private set; }

	/// <summary>
	/// Built once, on the first Initialize, as Food, Wood, Stone.
	/// </summary>
	public List<ResourceType> ResourceList { get; private set; }

	// PRIVATE FIELDS =======================================================
	private float resourceAccumulator;

	private Sprite foodIcon;
	private Sprite woodIcon;
	private Sprite stoneIcon;

	/// <summary>
	/// Icons are loaded from Resources only on the first Initialize.
	/// </summary>
	private bool iconsLoaded;

	// METHODS ==============================================================
	public override void RegisterEvents()
	{
		Context.Me.EventManager.RegisterObserver(EventId.RemoteSettingsUpdated, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.ResourceReceivedFromEntity, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.ResourceRewardReceivedFromEntity, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.EntityInitialized, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.UIDebugFullResourcesClicked, OnEvent);
	}

	public override void OnEvent(EventId eventid, GameEvent args)
	{
		Entity entity = null;

		switch (eventid)
		{
			case EventId.ResourceReceivedFromEntity:
			{
				// This event's args are expected to be a ResourceEvent carrying the amount and the
				// type.
				ResourceEvent resourceEvent = args as ResourceEvent;
				IncreaseResource(resourceEvent.ResourceAmount, resourceEvent.ResourceType, args.Entity);
				break;
			}
			case EventId.ResourceRewardReceivedFromEntity:
			{
				string resourceCostId = args.StringValue;
				RewardResources(resourceCostId, args.Entity);
				break;
			}
			case EventId.RemoteSettingsUpdated:
			{
				// RefreshResourceLimits also resets the amounts, so remote settings are applied
				// only before play starts, leaving a running game's stock untouched.
				if (!Context.Me.GameplayManager.HasGameStarted())
				{
					RefreshResourceLimits();
				}
				break;
			}
			case EventId.EntityInitialized:
			case EventId.EntityDied:
			{
				entity = args.Entity;
				if (EntityUtils.IsResourceBuilding(entity))
				{
					HandleBuildingEvent(eventid, entity);
				}
				break;
			}
			case EventId.UIDebugFullResourcesClicked:
			{
				// Adds each maximum to the current amount; the clamp in SetResource caps the
				// result at the maximum.
				IncreaseResource(GetResourceMax(ResourceType.Food), ResourceType.Food);
				IncreaseResource(GetResourceMax(ResourceType.Wood), ResourceType.Wood);
				IncreaseResource(GetResourceMax(ResourceType.Stone), ResourceType.Stone);
				break;
			}
		}
	}

	private void HandleBuildingEvent(EventId eventId, Entity entity)
	{
		if (EntityUtils.IsResourceBuilding(entity))
		{
			var buildingComp = entity.Get<BuildingComponent>();
			var resourceContainerComp = entity.Get<BuildingResourceComponent>();
			var resourceType = resourceContainerComp.ResourceType;

			// Only the three stored types have maximums, so buildings holding None or Everything
			// change nothing.
			if (resourceType == ResourceType.None ||
				resourceType == ResourceType.Everything)
			{
				return;
			}

			EntityVO buildingVO = buildingComp.DataVO;

			int capacity = buildingVO.ResourceStorageCapacity;
			if(eventId == EventId.EntityInitialized)
			{
				SetResourceMax(GetResourceMax(resourceType) + capacity, resourceType);
			}
			else if (eventId == EventId.EntityDied)
			{
				SetResourceMax(GetResourceMax(resourceType) - capacity, resourceType);
				SetResource(GetResourceAmount(resourceType), resourceType);
			}
		}
	}

	public override void Initialize()
	{
		if (ResourceList == null)
		{
			var resourceList = new List<ResourceType>();
			resourceList.Add(ResourceType.Food);
			resourceList.Add(ResourceType.Wood);
			resourceList.Add(ResourceType.Stone);
			ResourceList = resourceList;
		}
		
		resourceAccumulator = 0f;

		RefreshResourceLimits();

		if (!iconsLoaded)
		{
			foodIcon = Resources.Load<Sprite>(string.Format("{0}{1}", Constants.RESOURCES_SPRITES, "FoodIcon"));
			woodIcon = Resources.Load<Sprite>(string.Format("{0}{1}", Constants.RESOURCES_SPRITES, "WoodIcon"));
			stoneIcon = Resources.Load<Sprite>(string.Format("{0}{1}", Constants.RESOURCES_SPRITES, "StoneIcon"));
			iconsLoaded = true;
		}
	}

	private void RefreshResourceLimits()
	{
		// Maximums are set before amounts because SetResource clamps to the current maximum.
		SetResourceMax(DebugEngine.Instance.resourceGoldMax * DebugEngine.Instance.resourceMultiplier, ResourceType.Stone);
		SetResourceMax(DebugEngine.Instance.resourceFoodMax * DebugEngine.Instance.resourceMultiplier, ResourceType.Food);
		SetResourceMax(DebugEngine.Instance.resourceWoodMax * DebugEngine.Instance.resourceMultiplier, ResourceType.Wood);

		SetResource(DebugEngine.Instance.resourceGold * DebugEngine.Instance.resourceMultiplier, ResourceType.Stone);
		SetResource(DebugEngine.Instance.resourceFood * DebugEngine.Instance.resourceMultiplier, ResourceType.Food);
		SetResource(DebugEngine.Instance.resourceWood * DebugEngine.Instance.resourceMultiplier, ResourceType.Wood);
	}
	
	/// <summary>
	/// Returns null for any type other than Food, Wood and Stone.
	/// </summary>
	public Sprite GetResourceIcon(ResourceType resourceType)
	{
		Sprite icon = null;
		switch(resourceType)
		{
			case ResourceType.Food:
				icon = foodIcon;
				break;
			case ResourceType.Wood:
				icon = woodIcon;
				break;
			case ResourceType.Stone:
				icon = stoneIcon;
				break;
		}

		return icon;
	}

	public override void DoUpdate(float dt)
	{

	}

	/// <summary>
	/// The sign of amount is ignored, because Increase and Consume both take its absolute value;
	/// ConsumeResource with -5 still subtracts 5.
	/// </summary>
	private void IncreaseResource(int amount, ResourceType resourceType, Entity entity = null)
	{
		SetResource(GetResourceAmount(resourceType) + Mathf.Abs(amount), resourceType, entity);
	}

	private void ConsumeResource(int amount, ResourceType resourceType, Entity entity = null)
	{
		SetResource(GetResourceAmount(resourceType) - Mathf.Abs(amount), resourceType, entity);
	}

	/// <summary>
	/// Types other than the three stored ones read as 0.
	/// </summary>
	private int GetResourceAmount(ResourceType resourceType)
	{
		int amount = 0;
		switch (resourceType)
		{
			case ResourceType.Stone:
			{
				amount = ResourceGold;
				break;
			}
			case ResourceType.Food:
			{
				amount = ResourceFood;
				break;
			}
			case ResourceType.Wood:
			{
				amount = ResourceWood;
				break;
			}
		}

		return amount;
	}

	/// <summary>
	/// A type counts as affordable when amount is at most the current stock. NeedMoreResources
	/// carries the requested amount and type, and it is sent only when sendEvent is set.
	/// </summary>
	public bool HasEnoughResource(int amount, ResourceType resourceType, bool sendEvent = false)
	{
		bool hasEnough = amount <= GetResourceAmount(resourceType);
		if(!hasEnough)
		{
			if(sendEvent)
			{
				Context.Me.EventManager.SendEvent(EventId.NeedMoreResources, amount, resourceType);
			}
		}
		return hasEnough;
	}

	public bool IsCostAffordable(string costId)
	{
		// A missing or empty cost id means the cost is free.
		if (string.IsNullOrEmpty(costId))
		{
			return true;
		}

		var costRow = BaseVO.GetVO<CostVO>(costId);
		return IsCostAffordable(costRow);
	}

	public bool IsCostAffordable(int amount, ResourceType type)
	{
		var isAffordable = HasEnoughResource(amount, type, true);
		return isAffordable;
	}

	public bool IsCostAffordable(CostVO costRow)
	{
		// The && stops at the first short resource, checked in the order Food, Wood, Stone, so at
		// most one NeedMoreResources event is sent per check.
		var isAffordable = HasEnoughResource(costRow.Food, ResourceType.Food, true) && 
			HasEnoughResource(costRow.Wood, ResourceType.Wood, true) &&
			HasEnoughResource(costRow.Gold, ResourceType.Stone, true);
		return isAffordable;
	}

	public bool TryConsumingCost(string costId, Entity entity)
	{
		if (string.IsNullOrEmpty(costId))
		{
			return true;
		}

		bool isAffordable = true;
		var costRow = BaseVO.GetVO<CostVO>(costId);

		// All three resources are checked before any is spent, so an unaffordable cost deducts
		// nothing; a paid cost sends two events per resource.
		isAffordable = IsCostAffordable(costRow);
		if (isAffordable)
		{
			ConsumeResource(costRow.Food, ResourceType.Food, entity);
			ConsumeResource(costRow.Wood, ResourceType.Wood, entity);
			ConsumeResource(costRow.Gold, ResourceType.Stone, entity);
		}
		return isAffordable;
	}

	public void RewardResources(string rewardCostId, Entity entity)
	{
		if (string.IsNullOrEmpty(rewardCostId))
		{
			return;
		}

		var costRow = BaseVO.GetVO<CostVO>(rewardCostId);
		// SetResource clamps rewards, so anything above a maximum is dropped: food at 90 of 100
		// rewarded 30 ends at 100.
		if(costRow != null)
		{
			IncreaseResource(costRow.Food, ResourceType.Food, entity);
			IncreaseResource(costRow.Wood, ResourceType.Wood, entity);
			IncreaseResource(costRow.Gold, ResourceType.Stone, entity);
		}
	}

	public bool TryConsumingResources(int amount, ResourceType type, Entity entity = null)
	{
		bool isAffordable = true;
		// Sends NeedMoreResources when short, since this IsCostAffordable overload always asks for
		// the event.
		isAffordable = IsCostAffordable(amount, type);
		if (isAffordable)
		{
			ConsumeResource(amount, type, entity);
		}
		return isAffordable;
	}

	private void SetResource(int amount, ResourceType resourceType, Entity entity = null)
	{
		// delta is the change actually applied after clamping: food at 90 with max 100, set to
		// 120, stores 100 with a delta of 10.
		int delta = 0;
		switch (resourceType)
		{
			case ResourceType.Stone:
			{
				amount = Mathf.Clamp(amount, 0, ResourceGoldMax);
				delta = amount - ResourceGold;
				ResourceGold = amount;
				break;
			}
			case ResourceType.Food:
			{
				amount = Mathf.Clamp(amount, 0, ResourceFoodMax);
				delta = amount - ResourceFood;
				ResourceFood = amount;
				break;
			}
			case ResourceType.Wood:
			{
				amount = Mathf.Clamp(amount, 0, ResourceWoodMax);
				delta = amount - ResourceWood;
				ResourceWood = amount;
				break;
			}
			// An unsupported type changes nothing but still broadcasts the unclamped amount with a
			// delta of 0.
			default:
			{
				Debug.LogErrorFormat("Unsupported resource type: {0}", resourceType);
				break;
			}
		}

		Context.Me.EventManager.SendEvent(EventId.ResourceAmountChanged, amount, resourceType);
		Context.Me.EventManager.SendEvent(EventId.ResourceDeltaChanged, delta, resourceType, entity);
	}

	private void SetResourceMax(int maxAmount, ResourceType resourceType)
	{
		switch (resourceType)
		{
			case ResourceType.Stone:
			{
				// Mathf.Max makes the Constants value a floor, so a request below it stores the
				// constant instead.
				maxAmount = Mathf.Max(maxAmount, Constants.MAX_RESOURCE_COINS);
				ResourceGoldMax = maxAmount;
				break;
			}
			case ResourceType.Food:
			{
				maxAmount = Mathf.Max(maxAmount, Constants.MAX_RESOURCE_FOOD);
				ResourceFoodMax = maxAmount;
				break;
			}
			case ResourceType.Wood:
			{
				maxAmount = Mathf.Max(maxAmount, Constants.MAX_RESOURCE_WOOD);
				ResourceWoodMax = maxAmount;
				break;
			}
			default:
			{
				Debug.LogErrorFormat("Unsupported resource type: {0}", resourceType);
				break;
			}
		}
		// Re-broadcasts the current amount so listeners refresh after a maximum change; the amount
		// itself is not re-clamped here.
		int amount = GetResourceAmount(resourceType);
		Context.Me.EventManager.SendEvent(EventId.ResourceAmountChanged, amount, resourceType);
	}

	public int GetResourceMax(ResourceType resourceType)
	{
		int amount = 0;
		switch (resourceType)
		{
			case ResourceType.Stone:
			{
				amount = ResourceGoldMax;
				break;
			}
			case ResourceType.Food:
			{
				amount = ResourceFoodMax;
				break;
			}
			case ResourceType.Wood:
			{
				amount = ResourceWoodMax;
				break;
			}
			// Other types log an error and read as 0.
			default:
			{
				Debug.LogErrorFormat("Unsupported resource type: {0}", resourceType);
				break;
			}
		}
		return amount;
	}

	public void Load(ES2Reader reader)
	{
		// Read order must match Save: the three maximums Food, Wood, Gold, then the three amounts
		// in the same order.
		ResourceFoodMax = reader.Read<int>();
		ResourceWoodMax = reader.Read<int>();
		ResourceGoldMax = reader.Read<int>();

		ResourceFood = reader.Read<int>();
		ResourceWood = reader.Read<int>();
		ResourceGold = reader.Read<int>();

		// Loaded values are stored without clamping, and only amount events are sent.
		Context.Me.EventManager.SendEvent(EventId.ResourceAmountChanged, ResourceFood, ResourceType.Food);
		Context.Me.EventManager.SendEvent(EventId.ResourceAmountChanged, ResourceWood, ResourceType.Wood);
		Context.Me.EventManager.SendEvent(EventId.ResourceAmountChanged, ResourceGold, ResourceType.Stone);
	}

	public void Save(ES2Writer writer)
	{
		// Written in the order Load reads them; changing one order without the other misaligns
		// every value.
		writer.Write(ResourceFoodMax);
		writer.Write(ResourceWoodMax);
		writer.Write(ResourceGoldMax);

		writer.Write(ResourceFood);
		writer.Write(ResourceWood);
		writer.Write(ResourceGold);
	}
}
