/*
 * Tracks how much food, wood and stone the player has put into a final ship and shows the ship's
 * five part objects as the total fills. An AddResourceToFinalShip event adds an amount capped at
 * each resource's cost of 50, and only the amount actually added is taken from ResourceManager.
 * Every change to a current amount goes through SetCurResource, which reruns CheckIfShipIsBuilt.
 * That check reports the build percent, shows one more part for every fifth of the total, and
 * sends FinalShipBuilt when the last part appears. Current amounts are saved and loaded in the
 * order food, wood, stone.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinalShipManager : ManagerBase, ISaveable {
	public int CostFood { get; private set; }
	public int CostWood { get; private set; }
	public int CostStone { get; private set; }

	public int CurFood { get; private set; }
	public int CurWood { get; private set; }
	public int CurStone { get; private set; }

	private GameObject shipRootGO;
	private GameObject shipGO;
	private GameObject ship2GO;
	private GameObject ship3GO;
	private GameObject ship4GO;
	private GameObject ship5GO;

	/// <summary>
	/// List order is build order. Index 0 appears first and index 4 completes the ship.
	/// </summary>
	private List<GameObject> shipParts;
	/// <summary>
	/// Index of the part most recently shown; -1 means none. A change to it is what lets the last
	/// part send FinalShipBuilt.
	/// </summary>
	private int lastPartBuilt;

	public override void Initialize() {
		int cost = 50;
		CostFood = cost;
		CostWood = cost;
		CostStone = cost;

		CurFood = 0;
		CurWood = 0;
		CurStone = 0;

		lastPartBuilt = -1;

		// Parts are found by child name under the scene's FinalShip root, and only while still
		// unset, so a repeated Initialize reuses the earlier references.
		shipRootGO = SceneObjectContainer.Instance.FinalShip;
		if (shipGO == null) {
			shipGO = Utils.FindGameObject(shipRootGO, "Ship");
		}
		if (ship2GO == null) {
			ship2GO = Utils.FindGameObject(shipRootGO, "Ship2");
		}
		if (ship3GO == null) {
			ship3GO = Utils.FindGameObject(shipRootGO, "Ship3");
		}
		if (ship4GO == null) {
			ship4GO = Utils.FindGameObject(shipRootGO, "Ship4");
		}
		if (ship5GO == null) {
			ship5GO = Utils.FindGameObject(shipRootGO, "Ship5");
		}

		// The root is active while every part starts hidden. GameStarted later hides the root as
		// well.
		shipRootGO.SetActive(true);

		shipGO.SetActive(false);
		ship2GO.SetActive(false);
		ship3GO.SetActive(false);
		ship4GO.SetActive(false);
		ship5GO.SetActive(false);

		if (shipParts == null) {
			shipParts = new List<GameObject> {
				shipGO,
				ship2GO,
				ship3GO,
				ship4GO,
				ship5GO
			};
		}
	}

	public override void RegisterEvents() {
		ObserveEvent(EventId.AddResourceToFinalShip);
		ObserveEvent(EventId.GameStarted);
		ObserveEvent(EventId.UIIntroStarted);
	}

	public override void OnEvent(EventId eventId, GameEvent args) {
		switch (eventId) {
		case EventId.AddResourceToFinalShip:
			int amount = args.IntValue;
			ResourceType resourceType = args.ResourceType;
			// Affordability is checked for the full amount asked, but only the before/after
			// difference is consumed. Example: cost 50, current 45, amount 10 clamps to 50, so
			// only 5 is consumed.
			if (Context.Me.ResourceManager.IsCostAffordable(amount, resourceType)) {
				int curResource = GetCurResource(resourceType);
				bool addedResource = TryAddCurResource(amount, resourceType);
				if (addedResource) {
					Context.Me.ResourceManager.TryConsumingResources(GetCurResource(resourceType) - curResource, resourceType);
				}
			}
			break;
		case EventId.GameStarted:
			shipRootGO.SetActive(false);
			ShowOrHideAllShipParts(false);
			break;
		case EventId.UIIntroStarted:
			// Shows every part regardless of the build progress. GameStarted hides them again.
			ShowOrHideAllShipParts(true);
			break;
		}
	}

	public override void DoUpdate(float dt) {

	}

	public override void DoLateUpdate(float dt) {

	}

	public override void Destroy() {

	}

	private void CheckIfShipIsBuilt() {
		if (shipParts == null || shipParts.Count == 0) {
			return;
		}
		float percent = GetPercentCompleted();
		// With five parts each is a fifth of the total, and the -1 makes the first part appear at
		// 20% instead of 0%. Example with all costs at 50: 75 of 150 gives 0.5, 0.5/0.2 = 2.5,
		// floor 2, minus 1 gives index 1, so parts 0 and 1 are shown and 50 is sent as the
		// percent.
		float partSize = 1f / ((float)shipParts.Count);
		int partsBuilt = Mathf.FloorToInt(percent / partSize) - 1;
		Context.Me.EventManager.SendEvent(EventId.FinalShipBuildPercent, Mathf.CeilToInt(percent * 100f));
		// Earlier parts are shown too, so a jump of several fifths at once, as during Load, shows
		// every part up to the new index. lastPartBuilt changes only when the target part was
		// still inactive.
		if (lastPartBuilt != partsBuilt && partsBuilt >= 0 && partsBuilt < shipParts.Count) {
			for (int i = 0; i < partsBuilt; i++) {
				shipParts[i].SetActive(true);
			}
			var go = shipParts[partsBuilt];
			if (go != null && go.activeSelf == false) {
				go.SetActive(true);
				lastPartBuilt = partsBuilt;
				if (lastPartBuilt == shipParts.Count - 1) {
					Context.Me.EventManager.SendEvent(EventId.FinalShipBuilt);
				}
			}
		}
	}

	private float GetPercentCompleted() {
		List<ResourceType> resourceList = Context.Me.ResourceManager.ResourceList;
		int totalCurResources = 0;
		int totalNeededResources = 0;
		for (int i = 0; i < resourceList.Count; i++) {
			totalCurResources += GetCurResource(resourceList[i]);
			totalNeededResources += GetCostResource(resourceList[i]);
		}
		// Resource types other than food, wood and stone count 0 on both sides. A zero total cost
		// returns 0 instead of dividing.
		return (totalNeededResources <= 0) ? 0f : ((float)totalCurResources / (float)totalNeededResources);
	}

	private void ShowOrHideAllShipParts(bool show) {
		if (shipParts == null || shipParts.Count == 0) {
			return;
		}
		for (int i = 0; i < shipParts.Count; i++) {
			shipParts[i].SetActive(show);
		}
	}

	public bool TryAddCurResource(int amount, ResourceType type) {
		bool addedResource = false;
		int curResource = GetCurResource(type);
		int costResource = GetCostResource(type);
		// Returns true whenever the resource was below its cost before the add, even if clamping
		// stores less than asked.
		if (curResource < costResource) {
			//determine actual amount I can add, clamp
			curResource = Mathf.Clamp(curResource + amount, 0, costResource);

			SetCurResource(type, curResource);

			addedResource = true;
		}
		return addedResource;
	}

	public int GetCostResource(ResourceType type) {
		int resource = 0;
		switch(type) {
		case ResourceType.Food:
			resource = CostFood;
			break;
		case ResourceType.Wood:
			resource = CostWood;
			break;
		case ResourceType.Stone:
			resource = CostStone;
			break;
		}
		return resource;
	}

	public int GetCurResource(ResourceType type) {
		int resource = 0;
		switch(type) {
		case ResourceType.Food:
			resource = CurFood;
			break;
		case ResourceType.Wood:
			resource = CurWood;
			break;
		case ResourceType.Stone:
			resource = CurStone;
			break;
		}
		return resource;
	}

	private void SetCurResource(ResourceType type, int amount) {
		switch(type) {
		case ResourceType.Food:
			CurFood = amount;
			break;
		case ResourceType.Wood:
			CurWood = amount;
			break;
		case ResourceType.Stone:
			CurStone = amount;
			break;
		}
		CheckIfShipIsBuilt();
	}

	/// <summary>
	/// Each SetCurResource call reruns the build check, so parts appear as the saved amounts
	/// arrive. The read order must match Save.
	/// </summary>
	public void Load(ES2Reader reader) {
		SetCurResource(ResourceType.Food, reader.Read<int>());
		SetCurResource(ResourceType.Wood, reader.Read<int>());
		SetCurResource(ResourceType.Stone, reader.Read<int>());
	}

	public void Save(ES2Writer writer) {
		writer.Write(CurFood);
		writer.Write(CurWood);
		writer.Write(CurStone);
	}
}
