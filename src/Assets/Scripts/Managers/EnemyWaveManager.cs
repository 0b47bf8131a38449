/*
 * Drives night-time enemy waves: NightStarted arms spawning and queues a short countdown, after
 * which enemies spawn on a circle of radius 35 every 0.5 to 1 seconds until the wave's count runs
 * out. The countdown-and-wave loop runs on every DoUpdate. Enemies spawn only while
 * isWaveManagerActive is set, and DayStarted, loss of the town centre, destruction of all spawn
 * points and the end of a wave each clear that flag. Each queued wave also grows the size of the
 * next wave and, in some modes, raises global enemy health and attack. Separately, a single spawn
 * point is built after 60 seconds.
 */
using UnityEngine;

public class EnemyWaveManager : ManagerBase, ISaveable {

  #region private fields
  [SerializeField] private bool isWaveManagerActive;  // whether to not to spawn enemies
  [SerializeField] private int secondsBeforeNextWaveStart; // initial number of seconds delay
  /// <summary>
  /// Holds the whole seconds left in the countdown, as last broadcast with NextWaveSecondsChanged.
  /// </summary>
  [SerializeField] private int secondsElapsed = 0; // number of seconds elapsed during delay
  [SerializeField] private float waveTimer = 0; // timer that keeps track of how much time passed during delay
  /// <summary>
  /// Size of the next wave, kept fractional so that small per-night increments add up; it grows in
  /// IncreaseWaveEnemyCount and halves when a spawn point falls.
  /// </summary>
  [SerializeField] private float lastWaveNumEnemies;
  [SerializeField] private float currentWaveNumEnemies; // current number of enemies so far
  [SerializeField] private float secondsBeforeNextEnemySpawn; // before the next enemy spawns
  [SerializeField] private bool isWaveActive; // whether we are spawning enemies or not (after the delay)
  [SerializeField] private int numSpawnPointsCreated; // number of spawn points created
  [SerializeField] private int numSpawnPointsDestroyed; // number of spawn points destroyed
  [SerializeField] private float numSecondsBeforeNextSpawnPoint; // seconds before spawn point gets built
  #endregion

  private const int MAX_ENEMIES_PER_WAVE = 7; // max enemies that can be spawned in a wave
  private const int MIN_SECONDS_UNTIL_NEXT_WAVE = 2; // min delay until next wave
  private const int MAX_SECONDS_UNTIL_NEXT_WAVE = 10; // max delay until next wave
  private const int SECONDS_TO_DECREASE_EVERY_WAVE = 1; // reduce seconds every next wave
  private const int NUM_SECONDS_TILL_NEXT_SPAWN_POINT = 60;
  private const int NUM_SPAWN_POINTS = 1; // number of spawn points

  /// <summary>
  /// Whole-number size of the next wave; for example, 2.75 reads as 2.
  /// </summary>
  public int WaveNumEnemies {
    get { return Mathf.FloorToInt(lastWaveNumEnemies); }
  }

  // set wave manager to false
  public override void Initialize() {
    Reset();
  }

  public override void RegisterEvents() {
    Context.Me.EventManager.RegisterObserver(EventId.GameStarted, OnEvent);
    Context.Me.EventManager.RegisterObserver(EventId.BuildingTownCenterDestroyed, OnEvent);
    Context.Me.EventManager.RegisterObserver(EventId.BuildingEnemySpawnPointDestroyed, OnEvent);
    Context.Me.EventManager.RegisterObserver(EventId.DayStarted, OnEvent);
    Context.Me.EventManager.RegisterObserver(EventId.NightStarted, OnEvent);
  }

  public override void OnEvent(EventId eventId, GameEvent args) {
    switch (eventId) {
      case EventId.DayStarted: {
          isWaveManagerActive = false;
          break;
        }
      case EventId.NightStarted: {
          isWaveManagerActive = true;
          // The countdown length is clamped to 2–10 seconds. waveTimer is not reset here, so a
          // countdown already running keeps its elapsed time.
          QueueNextWave(MIN_SECONDS_UNTIL_NEXT_WAVE);
          break;
        }
      case EventId.BuildingTownCenterDestroyed: {
          End();
          break;
        }
      case EventId.BuildingEnemySpawnPointDestroyed: {
          SpawnPointDestroyed(args.Entity);
          break;
        }

      default: {
          break;
        }
    }
  }

  private void Reset() {
    End();
    waveTimer = 0f;
    ResetWaveEnemyCount();
    currentWaveNumEnemies = 0;
    secondsBeforeNextEnemySpawn = 0;
    isWaveActive = false;
    numSpawnPointsCreated = 0;
    numSpawnPointsDestroyed = 0;
    // This leaves a one-enemy wave for the first night.
    lastWaveNumEnemies = 1f;
    numSecondsBeforeNextSpawnPoint = NUM_SECONDS_TILL_NEXT_SPAWN_POINT;
  }

  /// <summary>
  /// Clears only the active flag; counters and timers are kept, and the next NightStarted sets the
  /// flag again.
  /// </summary>
  private void End() {
    isWaveManagerActive = false;
  }

  /// <summary>
  /// Builds at most NUM_SPAWN_POINTS spawn points; once that many exist, further calls do nothing.
  /// </summary>
  private void CreateNextEnemySpawnPoint() {
    if (numSpawnPointsCreated < NUM_SPAWN_POINTS) {
      numSpawnPointsCreated++;
      Entity entity = Context.Me.SpawnManager.SpawnEnemySpawnPoint();
    }
  }

  /// <summary>
  /// Each lost spawn point halves the next wave. Once all have fallen, the event is broadcast and
  /// spawning stops until the next NightStarted.
  /// </summary>
  private void SpawnPointDestroyed(Entity entity) {
    ReduceWaveEnemyCount();

    numSpawnPointsDestroyed++;
    if (numSpawnPointsDestroyed >= NUM_SPAWN_POINTS) {
      Context.Me.EventManager.SendEvent(EventId.AllEnemySpawnPointsDestroyed);
      End();
    }
  }

  public bool CanSpawnEnemy() {
    return isWaveManagerActive;
  }


  public override void DoUpdate(float dt) {
    // The spawn-point timer runs every frame whatever the wave state, and restarts at 60 seconds
    // after each attempt.
    numSecondsBeforeNextSpawnPoint -= dt;
    if (numSecondsBeforeNextSpawnPoint <= 0) {
      CreateNextEnemySpawnPoint();
      numSecondsBeforeNextSpawnPoint = NUM_SECONDS_TILL_NEXT_SPAWN_POINT;
    }

    if (isWaveManagerActive) {
      // do nothing
    }

    // Each tick, the count drops even if nothing was spawned, so ticks while spawning is off still
    // use up the wave.
    if (isWaveActive) {
      secondsBeforeNextEnemySpawn -= dt;
      if (secondsBeforeNextEnemySpawn <= 0) {
        secondsBeforeNextEnemySpawn = Random.Range(0.5f, 1f); // can only spawn multiple enemies per second

        if (CanSpawnEnemy()) {

          // Picks a random angle on a circle around the origin; Random.Range(35, 35) with equal
          // integer bounds always returns 35.
          float spot = Random.Range(0, 2f * Mathf.PI);
          int radius = Random.Range(35, 35);
          Vector3 spawnPosition = new Vector3(radius * Mathf.Cos(spot), 0, radius * Mathf.Sin(spot));

          if (DebugEngine.Instance.spawnEnemies && !Context.Me.GameplayManager.IsGameModePeaceful()) {
            Context.Me.SpawnManager.SpawnEnemy("charEnemy", spawnPosition);
          }
        }
        currentWaveNumEnemies--;
        if (currentWaveNumEnemies <= 0) {
          // Ends the wave and disarms spawning, which gives one wave per night; resetting
          // waveTimer restarts the countdown loop.
          isWaveManagerActive = false;
          isWaveActive = false;
          waveTimer = 0f;
        }
      }
    } else {
      waveTimer += dt;

      // Whole seconds left. For example, with a 2-second start, waveTimer 0.3 gives 2, 1.2 gives 1
      // and 2.0 gives 0; the event fires only when this value changes.
      int newSecondsElapsed = secondsBeforeNextWaveStart - ((int)waveTimer);
      if (newSecondsElapsed != secondsElapsed) {
        secondsElapsed = newSecondsElapsed;

        Context.Me.EventManager.SendEvent(
          EventId.NextWaveSecondsChanged,
          secondsElapsed
        );
      }

      // The comparison is strictly greater, so the wave begins just after the countdown shows 0.
      if (waveTimer > secondsBeforeNextWaveStart) {
        isWaveActive = true;
      }
    }
  }

  /// <summary>
  /// Sets the countdown and fixes this wave's size from lastWaveNumEnemies before growing it, so
  /// each increase applies to the following wave.
  /// </summary>
  private void QueueNextWave(int seconds) {
    secondsBeforeNextWaveStart = Mathf.Clamp(seconds, MIN_SECONDS_UNTIL_NEXT_WAVE, MAX_SECONDS_UNTIL_NEXT_WAVE);
    currentWaveNumEnemies = Mathf.Floor(lastWaveNumEnemies);

    IncreaseEnemyHealthAndAttack();
    IncreaseWaveEnemyCount();
  }

  // increase only if game is infinite mode or the debug flag is checked
  private void IncreaseEnemyHealthAndAttack() {
    // Raises global DebugEngine stats that other code reads, which is why Save stores them; a stat
    // at zero or below is left unchanged.
    if (Context.Me.GameplayManager.IsGameModeInfiniteDays()
        || DebugEngine.Instance.incrementEnemyDifficultyInAllModes) {

      // increase health
      if (DebugEngine.Instance.enemyHealth > 0f) {
        float increment = Context.Me.GameplayManager.IsDifficultyHard()
          ? DebugEngine.Instance.enemyHealthIncreaseInInfiniteModeHard
          : DebugEngine.Instance.enemyHealthIncreaseInInfiniteMode;

        DebugEngine.Instance.enemyHealth += increment;
      }

      // increase damage
      if (DebugEngine.Instance.enemyAttack > 0f) {
        float increment = Context.Me.GameplayManager.IsDifficultyHard()
          ? DebugEngine.Instance.enemyAttackIncreaseInInfiniteModeHard
          : DebugEngine.Instance.enemyAttackIncreaseInInfiniteMode;

        DebugEngine.Instance.enemyAttack += increment;
      }
    }
  }

  /// <summary>
  /// Adds the per-night increment for the difficulty and caps the result at that difficulty's
  /// maximum; for example, 6.8 + 0.5 = 7.3 is cut to a maximum of 7.
  /// </summary>
  private void IncreaseWaveEnemyCount() {
    float index = (Context.Me.GameplayManager.IsDifficultyHard()
      ? DebugEngine.Instance.enemyNumIncrementPerDayHard : DebugEngine.Instance.enemyNumIncrementPerDay);

    lastWaveNumEnemies += index;
    int maxNum = (Context.Me.GameplayManager.IsDifficultyHard()
      ? DebugEngine.Instance.maxEnemiesHard : DebugEngine.Instance.maxEnemies);

    lastWaveNumEnemies = Mathf.Min(lastWaveNumEnemies, maxNum);
  }

  private void ResetWaveEnemyCount() {
    lastWaveNumEnemies = 0;
  }

  private void ReduceWaveEnemyCount() {
    lastWaveNumEnemies /= 2;
  }


  #region serializable interface
  /// <summary>
  /// Reads the 13 values in exactly the order Save writes them, starting with the two global enemy
  /// stats.
  /// </summary>
  public void Load(ES2Reader reader) {
    DebugEngine.Instance.enemyHealth = reader.Read<float>();
    DebugEngine.Instance.enemyAttack = reader.Read<float>();

    isWaveManagerActive = reader.Read<bool>();
    secondsBeforeNextWaveStart = reader.Read<int>();
    secondsElapsed = reader.Read<int>();
    waveTimer = reader.Read<float>();
    lastWaveNumEnemies = reader.Read<float>();
    currentWaveNumEnemies = reader.Read<float>();
    secondsBeforeNextEnemySpawn = reader.Read<float>();
    isWaveActive = reader.Read<bool>();
    numSpawnPointsCreated = reader.Read<int>();
    numSpawnPointsDestroyed = reader.Read<int>();
    numSecondsBeforeNextSpawnPoint = reader.Read<float>();
  }

  /// <summary>
  /// Any change to this order must be matched in Load.
  /// </summary>
  public void Save(ES2Writer writer) {
    // save debug enemy health & attack
    writer.Write<float>(DebugEngine.Instance.enemyHealth);
    writer.Write<float>(DebugEngine.Instance.enemyAttack);

    writer.Write<bool>(isWaveManagerActive);
    writer.Write<int>(secondsBeforeNextWaveStart);
    writer.Write<int>(secondsElapsed);
    writer.Write<float>(waveTimer);
    writer.Write<float>(lastWaveNumEnemies);
    writer.Write<float>(currentWaveNumEnemies);
    writer.Write<float>(secondsBeforeNextEnemySpawn);
    writer.Write<bool>(isWaveActive);
    writer.Write<int>(numSpawnPointsCreated);
    writer.Write<int>(numSpawnPointsDestroyed);
    writer.Write<float>(numSecondsBeforeNextSpawnPoint);
  }
  #endregion
}
