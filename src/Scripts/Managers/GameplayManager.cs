/*
 * Runs a game session. It starts and ends the game, counts days, spawns characters from button
 * events, gives idle villagers to resource sites, switches the camera view, and saves or restores
 * mode, difficulty, days and living characters. All input arrives as events handled in OnEvent,
 * and most gameplay cases return early unless Context.Me.IsGameActive. A game is won when a
 * fixed-days game reaches its day target or the final ship is built, and lost when the friendly
 * town center dies. EndGame records analytics, submits infinite-mode scores to a leaderboard and
 * sends GameOver.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameplayManager : ManagerBase, ISaveable {
	/// <summary>
	/// Goes up once per DayStarted while a game is active, and is restored by Load.
	/// </summary>
	public int Days { get; private set; }

	private GameDifficulty gameDifficulty;
	private GameMode gameMode;
	private GameViewType gameViewType;
	private GameState gameState;

	/// <summary>
	/// Set once a warrior spawn succeeds, and saved with the game. EndGame uses it only for an
	/// analytics event.
	/// </summary>
	private bool hasWarriorSpawned;

	public override void Initialize() {
		gameDifficulty = GameDifficulty.Normal;
		gameMode = GameMode.FixedDays;
		gameViewType = GameViewType.TopDownView;
		gameState = GameState.MainMenu;

		Days = 0;

		hasWarriorSpawned = false;

		SFXEngine.Instance.PlayMusic(true);

		// With the debug skip flag, a new game starts at once by sending the start-button event
		// with mode value 1.
		if (DebugEngine.Instance.skipStartMenu) {
			Context.Me.EventManager.SendEvent(EventId.UIStartNewGameClicked, 1);
		}
	}

	/// <summary>
	/// Some events are registered directly with the event manager and others through ObserveEvent.
	/// All of them are handled in OnEvent below.
	/// </summary>
	public override void RegisterEvents() {
		//events from UI
		Context.Me.EventManager.RegisterObserver(EventId.UIStartNewGameClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.UIResumeGameClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.UIViewToggleButtonClicked, OnEvent);

		//events from GameplayManager
		Context.Me.EventManager.RegisterObserver(EventId.WorkerVillagerNeeded, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.WarriorNeeded, OnEvent);

		//events from EntityManager
		Context.Me.EventManager.RegisterObserver(EventId.EntityInitialized, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.EntityDied, OnEvent);

		Context.Me.EventManager.RegisterObserver(EventId.AllEnemySpawnPointsDestroyed, OnEvent);

		//UnityInput 
		Context.Me.EventManager.RegisterObserver(EventId.VillagerButtonClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.WarriorButtonClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.ArcherButtonClicked, OnEvent);
		Context.Me.EventManager.RegisterObserver(EventId.BuildingButtonClicked, OnEvent);

		//DayNightCycleManager
		Context.Me.EventManager.RegisterObserver(EventId.DayStarted, OnEvent);

		ObserveEvent(EventId.UIResetClicked);
		ObserveEvent(EventId.UIGameExitClicked);
		ObserveEvent(EventId.UIPauseHomeButtonClicked);

		ObserveEvent(EventId.FinalShipBuilt);
		ObserveEvent(EventId.SaveGameLoadWorkerNeeded);
		ObserveEvent(EventId.SelectedEntitySet);

		ObserveEvent(EventId.ButtonUnityInputCancelPressed);
	}

	public override void OnEvent(EventId eventId, GameEvent args) {
		switch (eventId) {
		case EventId.UIResumeGameClicked:
			StartGame();
			break;

		// The save file is deleted before StartGame, and the event's integer becomes the game
		// mode.
		case EventId.UIStartNewGameClicked:
			Context.Me.SaveGameManager.DeleteSaveFile();
			gameMode = (GameMode)args.IntValue;
			StartGame();
			break;

		// Going home from pause saves the session. Reset and exit, further below, delete the save
		// instead.
		case EventId.UIPauseHomeButtonClicked:
			ExitToHome(true);
			break;

		//CAM STUFF
		case EventId.UIViewToggleButtonClicked:
			ToggleGameView(false);
			break;
		// Clearing the selection while in third-person view forces a return to top-down view.
		case EventId.SelectedEntitySet:
			if (args.Entity == null && IsThirdPersonView()) {
				ToggleGameView(true);
			}
			break;

		//WORKERS/SOLDIERS
		case EventId.SaveGameLoadWorkerNeeded:
			// During a save-game load, a villager is spawned without population or cost checks and
			// handed straight to the building that needs a worker.
			Entity newWorker = SpawnEntity("charVillager", new Vector3(Random.Range(-3f, 3f), 0f, Random.Range(-3f, 3f)), true);
			OnWorkerNeeded(args.Entity, newWorker);
			break;
		case EventId.WorkerVillagerNeeded:
			if (!Context.Me.IsGameActive) {
				return;
			}
			OnWorkerNeeded(args.Entity);
			break;
		case EventId.WarriorNeeded:
			break;

		case EventId.DayStarted:
			if (!Context.Me.IsGameActive) {
				return;
			}
			// Days only advance in an active game. A fixed-days game is won as soon as Days
			// reaches the debug engine's day target.
			Days += 1;
			Context.Me.EventManager.SendEvent(EventId.DaysSurvivedChanged, Days);
			UnityEngine.Analytics.Analytics.CustomEvent("dayStarted-" + Days);
			UnityEngine.Analytics.Analytics.CustomEvent("dayStarted", new Dictionary<string, object>() {
				{ "dayNumber", Days }
			});
			if ((Days >= DebugEngine.Instance.GetDaysLeftToWin()) && IsGameModeFixedDays()) {
				EndGame(true);
			}
			break;

		case EventId.AllEnemySpawnPointsDestroyed:
			break;

		case EventId.UIResetClicked:
		case EventId.UIGameExitClicked:
			ExitToHome(false);
			break;

		case EventId.VillagerButtonClicked:
			if (!Context.Me.IsGameActive) {
				return;
			}
			SpawnEntity("charVillager", new Vector3(Random.Range(-3f, 3f), 0f, Random.Range(-3f, 3f)));
			break;
		case EventId.WarriorButtonClicked:
			if (!Context.Me.IsGameActive) {
				return;
			}
			Entity warrior = SpawnEntity("charWarrior", new Vector3(Random.Range(-3f, 3f), 0f, Random.Range(-3f, 3f)));
			if (EntityUtils.IsValid(warrior)) {
				hasWarriorSpawned = true; //for analytics purposes
			}
			break;
		case EventId.ArcherButtonClicked:
			if (!Context.Me.IsGameActive) {
				return;
			}
			SpawnEntity("charArcherWoman", new Vector3(Random.Range(-3f, 3f), 0f, Random.Range(-3f, 3f)));
			break;
		case EventId.BuildingButtonClicked:
			if (!Context.Me.IsGameActive) {
				return;
			}
			Context.Me.BuildingManager.SelectRandomVisibleEmptySite();
			break;
		case EventId.EntityDied:
			if (!Context.Me.IsGameActive) {
				return;
			}
			HandleEntityDeath(args.Entity);
			break;
		case EventId.ButtonUnityInputCancelPressed:
			// Cancel first leaves third-person view during gameplay. Otherwise it toggles the
			// pause popup.
			if (Context.Me.IsGameplayActive() && IsThirdPersonView()) {
				ToggleGameView(true);
			} else {
				Context.Me.EventManager.SendEvent(EventId.UIPausePopupToggled);
			}
			break;

		case EventId.FinalShipBuilt:
			if (!Context.Me.IsGameActive) {
				return;
			}
			EndGame(true);
			break;
		}
	}

	#region PUBLIC METHODS
	public bool IsGameModeFixedDays() {
		return gameMode == GameMode.FixedDays;
	}

	public bool IsGameModeInfiniteDays() {
		return gameMode == GameMode.Infinite;
	}

	public bool IsGameModePeaceful() {
		return gameMode == GameMode.Zen;
	}

	public bool IsTopDownView() {
		return gameViewType == GameViewType.TopDownView;
	}

	public bool IsThirdPersonView() {
		return gameViewType == GameViewType.FirstPersonView;
	}
	#endregion

	#region PRIVATE METHODS
	/// <summary>
	/// With reset true the view is forced to top-down and GameViewToggled is sent even if nothing
	/// changed. Otherwise the view flips, but leaving top-down needs a valid selected entity;
	/// without one it returns before any analytics or event.
	/// </summary>
	private void ToggleGameView(bool reset) {
		if (reset) {
			gameViewType = GameViewType.TopDownView;
		} else {
			if (gameViewType == GameViewType.TopDownView && !EntityUtils.IsValid(Context.Me.SelectionManager.SelectedEntity)) {
				return;
			}
			gameViewType = (gameViewType == GameViewType.TopDownView ? GameViewType.FirstPersonView : GameViewType.TopDownView);
		}

		UnityEngine.Analytics.Analytics.CustomEvent("gameViewToggled");
		Context.Me.EventManager.SendEvent(EventId.GameViewToggled, gameViewType);
	}

	/// <summary>
	/// A friendly town center's death ends the game as a defeat. An enemy spawn point's death is
	/// only forwarded as its own event.
	/// </summary>
	private void HandleEntityDeath(Entity entity) {
		if (EntityUtils.IsBuildingType(entity, BuildingType.TownCenter, TeamID.Friendly)) {
			Context.Me.EventManager.SendEvent(EventId.BuildingTownCenterDestroyed, entity);
			EndGame(false);
		} else if (EntityUtils.IsBuildingType(entity, BuildingType.SpawnPoint, TeamID.Enemy)) {
			Context.Me.EventManager.SendEvent(EventId.BuildingEnemySpawnPointDestroyed, entity);
		}
	}

	private void OnWarriorNeeded(Entity argsEntity) {

	}

	/// <summary>
	/// Returns null when there is no population space or the cost isn't affordable. With
	/// skipCostChecks both checks are passed over and nothing is consumed; this is how save loads
	/// and the load-time worker get free characters. Otherwise the cost is consumed after the
	/// spawn.
	/// </summary>
	private Entity SpawnEntity(string uid, Vector3 pos, bool skipCostChecks = false) {
		Entity entity = null;
		if (Context.Me.PopulationManager.HasSpace(true) || skipCostChecks) {
			EntityVO entityVO = BaseVO.GetVO<EntityVO>(uid);
			if (Context.Me.ResourceManager.IsCostAffordable(entityVO.CostId) || skipCostChecks) {
				entity = Context.Me.SpawnManager.SpawnCharacter(uid, pos);
				if (!skipCostChecks) {
					Context.Me.ResourceManager.TryConsumingCost(entityVO.CostId, entity);
				}
			}
		}
		return entity;
	}

	/// <summary>
	/// Only a resource-site building with no worker gets one. It takes the given worker if there is
	/// one, otherwise the first idle villager. If none is found, the building stays without a
	/// worker.
	/// </summary>
	private void OnWorkerNeeded(Entity workerBuilding, Entity worker = null) {
		if (workerBuilding != null && workerBuilding.Has<BuildingResourceComponent>()) {
			if (workerBuilding.Get<BuildingResourceComponent>().HasWorker() == false) {
				BuildingResourceComponent brc = workerBuilding.Get<BuildingResourceComponent>();
				if (brc.IsResourceSiteBuilding()) {
					if (worker == null) {
						worker = TryFindingIdleVillager();
					}
					if (worker != null) {
						brc.SetWorker(worker);
					}
				}
			}
		}
	}

	/// <summary>
	/// Idle means valid, alive, and holding a CharacterResourceComponent whose ResourceType is
	/// Undefined. The first match in team list order is returned, or null if there is none.
	/// </summary>
	private Entity TryFindingIdleVillager() {
		Entity foundWorker = null;
		List<Entity> friendlyEntities = Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList;
		for (int i = 0; i < friendlyEntities.Count; i++) {
			Entity entity = friendlyEntities[i];
			if (EntityUtils.IsValidAndAlive(entity) && entity.Has<CharacterResourceComponent>() && entity.Get<CharacterResourceComponent>().ResourceType == ResourceType.Undefined) {
				foundWorker = entity;
				break;
			}
		}
		return foundWorker;
	}

	private void StartGame() {
		//this method is ONLY called from UIManager - NOT from FinalShipManager (which would be true only if ship is built).
		DebugEngine.Instance.ShouldPlayAppIntro = false;
		// The save is loaded before GameStarted is sent, and the returned flag goes out with that
		// event.
		bool startedFromSaveFile = Context.Me.SaveGameManager.Load();
		
		gameState = GameState.GameStarted;

		//when this above event is sent out, the gameobjects become visible.  then game is reset, but SaveGameManager still has data.
		//now game will be initialized with info from SaveGameManager.
		Context.Me.EventManager.SendEvent(EventId.GameStarted, startedFromSaveFile);

		UnityEngine.Analytics.Analytics.CustomEvent("gameStarted", new Dictionary<string, object>() {
			{ "numAllTimeGamesStarted", Context.Me.StatsManager.GetAllTimeStat("stat_gamesStarted") },
			{ "numAllTimeGamesEnded", Context.Me.StatsManager.GetAllTimeStat("stat_gamesEnded") },
			{ "numCurrentSessionGamesStarted", Context.Me.StatsManager.GetCurrentStat("stat_gamesStarted") },
			{ "numCurrentSessionGamesEnded", Context.Me.StatsManager.GetCurrentStat("stat_gamesEnded") }
		});

		// After the analytics, PlayMusic is called with false and the view is reset to top-down.
		// The info screen opens while the all-time games-started stat is below 3.
		SFXEngine.Instance.PlayMusic(false);

		ToggleGameView(true);

		if (Context.Me.StatsManager.GetAllTimeStat("stat_gamesStarted") < 3) {
			Context.Me.EventManager.SendEvent(EventId.UIInfoClicked);
		}
	}

	/// <summary>
	/// The state changes to GameEnded before any analytics or events. In infinite mode the days
	/// survived are submitted to a leaderboard whose id depends on hard difficulty, with a suffix
	/// added in the free version.
	/// </summary>
	private void EndGame(bool friendlyTeamWon) {
		gameState = GameState.GameEnded;

		UnityEngine.Analytics.Analytics.CustomEvent("gameEndedOnDay-" + Days);
		if(!hasWarriorSpawned) {
			UnityEngine.Analytics.Analytics.CustomEvent("gameEndedWithoutSpawningWarriorOnDay-" + Days);
		}

		UnityEngine.Analytics.Analytics.CustomEvent("gameEnded", new Dictionary<string, object>() {
			{ "victory", friendlyTeamWon },
			{ "daysSurvived", Days },
			{ "gameMode", gameMode.ToString() },
			{ "gameDifficulty", gameDifficulty.ToString() },
		});
		if (IsGameModeInfiniteDays()) {
			string leaderboardId = (!IsDifficultyHard()) ? "vikingvillage.leaderboard.infinite.days" : "vikingvillage.leaderboard.infinite.days.hard";
			if (DebugEngine.Instance.IsFreeVersion) {
				leaderboardId += ".free";
			}
			Engine.Instance.ManageriOS.SubmitScoreToLeaderboard(Days,leaderboardId);
		}

		Context.Me.EventManager.SendEvent(EventId.GameOver, friendlyTeamWon);
	}

	/// <summary>
	/// true keeps the session for a later resume; false removes it. Either way ExitToHomeRequested
	/// follows.
	/// </summary>
	private void ExitToHome(bool save) {
		if (save) {
			Context.Me.SaveGameManager.Save();
		} else {
			Context.Me.SaveGameManager.DeleteSaveFile();
		}
		Context.Me.EventManager.SendEvent(EventId.ExitToHomeRequested);
	}

	public void SetGameDifficulty(GameDifficulty difficulty) {
		gameDifficulty = difficulty;
	}

	public bool IsDifficultyHard() {
		return gameDifficulty == GameDifficulty.Hard;
	}

	public bool HasGameEnded() {
		return gameState == GameState.GameEnded;
	}

	public bool HasGameStarted() {
		return gameState == GameState.GameStarted;
	}

	public bool IsGameInMainMenu() {
		return gameState == GameState.MainMenu;
	}
	#endregion

	#region SAVE/LOAD
	/// <summary>
	/// Uses the same alive check and predicate as IterateThroughEntityList, so each count Save
	/// writes matches the number of records that follow it.
	/// </summary>
	private int GetCharacterCount(List<Entity> entityList, System.Func<Entity, bool> predicate) {
		int count = 0;
		for(int i = 0; i < entityList.Count; i++) {
			Entity entity = entityList[i];
			if(EntityUtils.IsValidAndAlive(entity)) {
				if (predicate.Invoke(entity)) {
					count++;
				}
			}
		}
		return count;
	}

	private void IterateThroughEntityList(List<Entity> entityList, System.Func<Entity, bool> predicate, System.Action<ES2Writer, Entity> processFunction, ES2Writer writer) {
		for (int i = 0; i < entityList.Count; i++) {
			Entity entity = entityList[i];
			if (EntityUtils.IsValidAndAlive(entity)) {
				if (predicate.Invoke(entity)) {
					processFunction.Invoke(writer, entity); 
				}
			}
		}
	}

	/// <summary>
	/// Each record is type id, current health and position. LoadEntities and the enemy loop in Load
	/// read the same three values in this order.
	/// </summary>
	private void SaveEntity(ES2Writer writer, Entity entity) {
		writer.Write<string>(entity.TypeId);
		writer.Write<float>(entity.Get<HealthComponent>().CurHealth);
		writer.Write<Vector3>(entity.Position);
	}

	/// <summary>
	/// Reads fields in exactly the order Save writes them. The three friendly groups are respawned
	/// through LoadEntities; enemies go through SpawnManager.SpawnEnemy. Each spawned entity then
	/// gets its saved health.
	/// </summary>
	public void Load(ES2Reader reader) {
		gameMode = (GameMode)reader.Read<int>();
		gameDifficulty = (GameDifficulty)reader.Read<int>();
		Days = reader.Read<int>();
		hasWarriorSpawned = reader.Read<bool>();

		int friendlyCharacterCount = reader.Read<int>();
		LoadEntities(friendlyCharacterCount, reader);
		int villagerCount = reader.Read<int>();
		LoadEntities(villagerCount, reader);
		int warriorCount = reader.Read<int>();
		LoadEntities(warriorCount, reader);
		//no buildings or locations to load, they are created in Start()

		int enemyCharacterCount = reader.Read<int>();
		for (int i = 0; i < enemyCharacterCount; i++) {
			string uid = reader.Read<string>();
			float curHealth = reader.Read<float>();
			Vector3 pos = reader.Read<Vector3>();
			Entity enemy = Context.Me.SpawnManager.SpawnEnemy(uid, pos);
			enemy.Get<HealthComponent>().SetCurHealth(curHealth);
		}
		//no enemy buildings - there are is a unique vo defining entire set of enemy buildings.
		//and no enemy harvesting sites - there is a unique vo defining entire set of enemy harvesting sites, and its owned by the enemy building!
	}

	/// <summary>
	/// Reads count records for one friendly group and spawns each at its saved position, bypassing
	/// population and cost checks.
	/// </summary>
	private void LoadEntities(int count, ES2Reader reader) {
		for (int i = 0; i < count; i++) {
			string uid = reader.Read<string>();
			float curHealth = reader.Read<float>();
			Vector3 pos = reader.Read<Vector3>();
			Entity friendly = SpawnEntity(uid, pos, true);//skip cost checks
			friendly.Get<HealthComponent>().SetCurHealth(curHealth);
		}
	}

	/// <summary>
	/// Layout is mode, difficulty, days and the warrior flag, then four groups, each a count
	/// followed by that many records. The groups are IsPlayer, IsIdleVillager and IsWarrior from
	/// the friendly team, then IsEnemy from the enemy team.
	/// </summary>
	public void Save(ES2Writer writer) {
		//all the entities are ESSENTIALLY in TeamManager's teams
		List<Entity> friendlyEntities = Context.Me.TeamManager.GetTeam(TeamID.Friendly).EntityList;
		List<Entity> enemyEntities = Context.Me.TeamManager.GetTeam(TeamID.Enemy).EntityList;

		writer.Write<int>((int)gameMode);
		writer.Write<int>((int)gameDifficulty);
		writer.Write<int>(Days);
		writer.Write<bool>(hasWarriorSpawned);

		writer.Write<int>(GetCharacterCount(friendlyEntities, EntityUtils.IsPlayer));
		IterateThroughEntityList(friendlyEntities, EntityUtils.IsPlayer, SaveEntity, writer);
		writer.Write<int>(GetCharacterCount(friendlyEntities, EntityUtils.IsIdleVillager));
		IterateThroughEntityList(friendlyEntities, EntityUtils.IsIdleVillager, SaveEntity, writer);
		writer.Write<int>(GetCharacterCount(friendlyEntities, EntityUtils.IsWarrior));
		IterateThroughEntityList(friendlyEntities, EntityUtils.IsWarrior, SaveEntity, writer);
		//not interested in saving buildings or harvesting sites on the friendly team

		//i dont really need to save the other 2 sets of data on the enemy team, since I have the SpawnManager to deal with this.
		//i can just serialize the last known spawn point and active spawn points and all enemies.
		writer.Write<int>(GetCharacterCount(enemyEntities, EntityUtils.IsEnemy));
		IterateThroughEntityList(enemyEntities, EntityUtils.IsEnemy, SaveEntity, writer);
	}
	#endregion
}
