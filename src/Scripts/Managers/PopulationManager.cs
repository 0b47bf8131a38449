/*
 * Tracks friendly population against a housing cap. Friendly characters add their PopulationSpace
 * when initialized and remove it when they die. Houses add or remove their PopulationCapacity from
 * an unclamped total, and PopulationMax is that total clamped to 2 through 50. Each change
 * broadcasts PopulationValueChanged with the current population.
 */
using UnityEngine;

public class PopulationManager : ManagerBase
{
	// CONSTANTS ============================================================
	private const int MIN_POPULATION = 2;
	private const int MAX_GAME_POPULATION = 50;

	// PROPERTIES ===========================================================
	public int Population { get; private set; }
	public int PopulationMax { get; private set; }

	// PRIVATE FIELDS =======================================================
	private int populationMaxUnclamped;

	// METHODS ==============================================================
	public override void RegisterEvents()
	{
		Context.Me.EventManager.RegisterObserver(EventId.EntityInitialized, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);

		// Resets the counters to their starting values and broadcasts zero population during
		// registration.
		Destroy();
	}

	public override void Destroy()
	{
		Population = 0;
		PopulationMax = MIN_POPULATION;
		populationMaxUnclamped = MIN_POPULATION;
		UpdatePopulation(0);
	}

	public override void OnEvent(EventId eventId, GameEvent args)
	{
		int delta = 0;

		Entity initEntity = null;
		switch (eventId)
		{
			case EventId.EntityDied:
			{
				initEntity = args.Entity;
				// House capacity counts for any team; only characters are filtered to the friendly
				// team.
				if(initEntity.Has<BuildingComponent>())
				{
					if (initEntity.Get<BuildingComponent>().BuildingType == BuildingType.House)
					{
						var buildingRow = initEntity.Get<BuildingComponent>().DataVO;
						int populationCapacity = buildingRow.PopulationCapacity;
						populationMaxUnclamped -= populationCapacity;
						ClampPopulationMax();
						UpdatePopulation(0);
					}
				}
				else if (initEntity.Has<CharacterComponent>())
				{
					initEntity = args.Entity;
					if (initEntity.TeamId == TeamID.Friendly)
					{
						delta = -initEntity.Get<CharacterComponent>().CharacterRow.PopulationSpace;
						UpdatePopulation(delta);
					}
				}
				break;
			}
			case EventId.EntityInitialized:
			{
				initEntity = args.Entity;
				if (initEntity.Has<BuildingComponent>())
				{
					if (initEntity.Get<BuildingComponent>().BuildingType == BuildingType.House)
					{
						var buildingRow = initEntity.Get<BuildingComponent>().DataVO;
						int populationCapacity = buildingRow.PopulationCapacity;
						populationMaxUnclamped += populationCapacity;
						ClampPopulationMax();
						UpdatePopulation(0);
					}
				}
				else if (initEntity.Has<CharacterComponent>() && initEntity.TeamId == TeamID.Friendly)
				{
					var characterRow = initEntity.Get<CharacterComponent>().CharacterRow;
					delta = characterRow.PopulationSpace;
					UpdatePopulation(delta);
				}
				break;
			}
		}
	}

	private void ClampPopulationMax()
	{
		PopulationMax = Mathf.Clamp(populationMaxUnclamped, MIN_POPULATION, MAX_GAME_POPULATION);
	}

	private void UpdatePopulation(int delta)
	{
		Population += delta;
		// Population is floored at zero, so removing more space than was recorded cannot make it
		// negative.
		Population = Mathf.Max(Population, 0);

		Context.Me.EventManager.SendEvent(EventId.PopulationValueChanged, Population);
	}

	public bool HasSpace(bool showNotif = false)
	{
		// The test is strictly less than, so population 10 with cap 10 has no space;
		// PopulationLimitReached is sent only if showNotif is set.
		bool hasSpace = Population < PopulationMax;
		if (!hasSpace)
		{
			if (showNotif)
			{
				Context.Me.EventManager.SendEvent(EventId.PopulationLimitReached);
			}
		}
		return hasSpace;
	}
}
