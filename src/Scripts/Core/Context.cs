/*
 * Acts as the shared hub of the game: Create(engine) attaches every manager as a component of the
 * engine's game object, keeps each in a property and publishes the instance through the static Me,
 * so other code reaches any manager as Context.Me. It listens for game start, pause, game over and
 * exit events and keeps the active and paused flags from them. Its own updates run only while a
 * game is active and not paused. The platform focus, pause and quit callbacks save the game
 * whenever a game is active.
 */
using CreativeSpore.RpgMapEditor;
using UnityEngine;
using UnityEngine.Analytics;

public class Context : GameComponentBase
{
    #region Public Static Properties

    public static Context Me { get; private set; }

    #endregion

    #region Public Properties

    public bool IsGamePaused { get; private set; }
    public bool IsGameActive { get; private set; }

    public EventManager EventManager { get; private set; }
    public CookieManager CookieManager { get; private set; }
    public AssetManager AssetManager { get; private set; }
    public PoolManager PoolManager { get; private set; }
    public AchievementsManager AchievementsManager { get; private set; }
    public CameraManager CameraManager { get; private set; }
    public DebugManager DebugManager { get; private set; }
    public InputManager InputManager { get; private set; }
    public TriggerZoneManager TriggerZoneManager { get; private set; }
    public UIManager UIManager { get; private set; }
    public ResourceManager ResourceManager { get; private set; }
    public DayNightManager DayNightManager { get; private set; }
    public TeamManager TeamManager { get; private set; }
    public LevelManager LevelManager { get; private set; }
    public BuildingManager BuildingManager { get; private set; }
    public CreepManager CreepManager { get; private set; }
    public FXManager FXManager { get; private set; }
    public PauseManager PauseManager { get; private set; }
    public TutorialManager TutorialManager { get; private set; }
    public PopulationManager PopulationManager { get; private set; }
    public SpawnManager SpawnManager { get; private set; }
    public EnemyWaveManager EnemyWaveManager { get; private set; }
    public AIBrainManager AIBrainManager { get; private set; }
    public PlayerManager PlayerManager { get; private set; }
    public FinalShipManager FinalShipManager { get; private set; }
    public SelectionManager SelectionManager { get; private set; }
    public TimerManager TimerManager { get; private set; }
    public ParadoxNotion.Services.MonoManagerCustom NodeCanvasManager { get; private set; }
    public StatsManager StatsManager { get; private set; }

    public GameplayManager GameplayManager { get; private set; }
    public SaveGameManager SaveGameManager { get; private set; }
    #endregion

    #region Public Methods
    /// <summary>
    /// Me is assigned before any manager is added, so code that runs while the managers are being
    /// added already finds Context.Me set. The session event is named
    /// newGameSessionFreeVersion-Locked or newGameSessionFreeVersion-Unlocked depending on the
    /// unlock flag. The base Create call comes last, after every manager property is filled.
    /// </summary>
    public void Create(Engine engine)
    {
        Me = this;
        SetGO(engine.gameObject);
        CookieManager = Add<CookieManager>();
        AssetManager = Add<AssetManager>();
        PoolManager = Add<PoolManager>();
        AchievementsManager = Add<AchievementsManager>();
        CameraManager = Add<CameraManager>();
        DebugManager = Add<DebugManager>();
        InputManager = Add<InputManager>();
        TriggerZoneManager = Add<TriggerZoneManager>();
        UIManager = Add<UIManager>();
        ResourceManager = Add<ResourceManager>();
        DayNightManager = Add<DayNightManager>();
        TeamManager = Add<TeamManager>();
        LevelManager = Add<LevelManager>();
        BuildingManager = Add<BuildingManager>();
        CreepManager = Add<CreepManager>();
        FXManager = Add<FXManager>();
        PauseManager = Add<PauseManager>();
        TutorialManager = Add<TutorialManager>();
        PopulationManager = Add<PopulationManager>();
        SpawnManager = Add<SpawnManager>();
        EnemyWaveManager = Add<EnemyWaveManager>();
        AIBrainManager = Add<AIBrainManager>();
        PlayerManager = Add<PlayerManager>();
        FinalShipManager = Add<FinalShipManager>();
        TimerManager = Add<TimerManager>();
        NodeCanvasManager = Add<ParadoxNotion.Services.MonoManagerCustom>();
        StatsManager = Add<StatsManager>();
        SelectionManager = Add<SelectionManager>();
        GameplayManager = Add<GameplayManager>();
        EventManager = Add<EventManager>();
        SaveGameManager = Add<SaveGameManager>();

        if (DebugEngine.Instance.IsFreeVersion)
        {
            Analytics.CustomEvent(string.Format("newGameSessionFreeVersion{0}", !DebugEngine.Instance.IsFreeVersionUnlocked ? "-Locked" : "-Unlocked"));
        }
        else
        {
            Analytics.CustomEvent("newGameSessionPaidVersion");
        }

        Create();
    }

    public override void OnEvent(EventId eventId, GameEvent args)
    {
        switch (eventId)
        {
            // Both flags are cleared before the restart, so IsGameplayActive reports false from
            // here until GameStarted arrives again.
            case EventId.ExitToHomeRequested:
                IsGameActive = false;
                IsGamePaused = false;
                RestartGame();
                break;
            case EventId.GameStarted:
                IsGameActive = true;
                IsGamePaused = false;
                break;
            case EventId.GameOver:
                // All-time stats are saved on each GameOver event; the paused flag is left
                // unchanged.
                IsGameActive = false;
                StatsManager.SaveAllTimeStats();
                break;
            case EventId.GamePaused:
                // The pause state comes from the event payload, so a GamePaused event carrying
                // false is what resumes play.
                IsGamePaused = args.BoolValue;
                break;
        }

        base.OnEvent(eventId, args);
    }

    /// <summary>
    /// Calls the base parameterless Create, not Create(engine), so Me and the manager properties
    /// are not reassigned here.
    /// </summary>
    private void RestartGame()
    {
        Destroy();
        Create();
    }

    protected override bool CanUpdate()
    {
        return IsGameplayActive();
    }

    public bool IsGameplayActive()
    {
        return IsGameActive && !IsGamePaused;
    }

    /// <summary>
    /// GameplayManager is null until Create(engine) has run, so this reports false before that
    /// instead of throwing.
    /// </summary>
    public bool IsInMainMenu()
    {
        return GameplayManager != null && GameplayManager.IsGameInMainMenu();
    }
    #endregion

    #region Protected
    /// <summary>
    /// All-time stats are loaded before AllManagersInitialized is sent, so observers of that event
    /// can already read them.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        
        StatsManager.LoadAllTimeStats();

        EventManager.SendEvent(EventId.AllManagersInitialized);
    }

    /// <summary>
    /// Registers for exactly the four events that OnEvent handles; an event not registered here
    /// never reaches its switch.
    /// </summary>
    public override void RegisterEvents()
    {
        base.RegisterEvents();
        EventManager.RegisterObserver(EventId.ExitToHomeRequested, OnEvent);
        EventManager.RegisterObserver(EventId.GameStarted, OnEvent);
        EventManager.RegisterObserver(EventId.GameOver, OnEvent);
        EventManager.RegisterObserver(EventId.GamePaused, OnEvent);
    }
    #endregion

    #region Platform specific
    /// <summary>
    /// Saves only when focus is lost during an active game; regaining focus does nothing.
    /// </summary>
    public void OnGameFocusChanged(bool hasFocus)
    {
        if (!hasFocus)
        {
            if (IsGameActive)
            {
                SaveGameManager.Save();
            }
        }
    }

    public void OnGameQuit()
    {
        // NodeCanvasManager is notified even when no game is active; the null check covers a quit
        // before Create(engine) has added it.
        if (NodeCanvasManager != null)
        {
            NodeCanvasManager.OnGameQuit();
        }

        if (IsGameActive)
        {
            SaveGameManager.Save();

            // Flush all analytics events on quit.
            try
            {
                // Any exception from the flush is swallowed, so a failed flush cannot interrupt
                // the quit path after the save.
                Analytics.FlushEvents();
            }
            catch (System.Exception)
            {

            }
        }
    }

    /// <summary>
    /// Forwards the pause flag first, then saves only when pausing during an active game.
    /// </summary>
    public void OnGamePause(bool isPaused)
    {
        if (NodeCanvasManager != null)
        {
            NodeCanvasManager.OnGamePause(isPaused);
        }

        if (isPaused)
        {
            if (IsGameActive)
            {
                SaveGameManager.Save();
            }
        }
    }
    #endregion

    #region Debug
    /// <summary>
    /// With no Context or no EventManager yet, the text is dropped without error; otherwise it is
    /// sent as a ShowDebugText event.
    /// </summary>
    public static void Log(string text)
    {
        if (Me != null && Me.EventManager != null)
        {
            Me.EventManager.SendEvent(EventId.ShowDebugText, text);
        }
    }
    #endregion
}
