/*
 * Counts gameplay statistics in two parallel tables. All-time totals live in their own file as one
 * ES2 tag per stat. Current-game values travel inside the main save through ISaveable Load and
 * Save. Events from the EventManager call IncrementStat, which raises the same stat in both
 * tables. statList fixes which stats exist and the order used by every load and save loop.
 * Initialize clears the current-game values except the four game-count stats.
 */
using System.Collections.Generic;

public class StatsManager : ManagerBase, ISaveable {
    public const string STAT_GAMES_STARTED = "stat_gamesStarted";
    public const string STAT_GAMES_ENDED = "stat_gamesEnded";
    public const string STAT_DAYS_SURVIVED = "stat_daysSurvived";
    public const string STAT_GAMES_WON = "stat_gamesWon";
    public const string STAT_GAMES_LOST = "stat_gamesLost";
    public const string STAT_RES_FOOD_COLLECTED = "stat_resFoodCollected";
    public const string STAT_RES_WOOD_COLLECTED = "stat_resWoodCollected";
    public const string STAT_RES_STONE_COLLECTED = "stat_resStoneCollected";
    public const string STAT_ENEMIES_DEFEATED = "stat_enemiesDefeated";
    public const string STAT_HOUSES_BUILT = "stat_housesBuilt";
    public const string STAT_ARCHER_TOWERS_BUILT = "stat_archerTowersBuilt";
    public const string STAT_TREES_BUILT = "stat_treesBuilt";
    public const string STAT_FARMS_BUILT = "stat_farmsBuilt";
    public const string STAT_STONEMINES_BUILT = "stat_stoneMinesBuilt";
    public const string STAT_WARRIORS_TRAINED = "stat_warriorsTrained";
    public const string STAT_WARRIORS_DEAD = "stat_warriorsDead";
    public const string STAT_VILLAGERS_TRAINED = "stat_villagersTrained";
    public const string STAT_VILLAGERS_DEAD = "stat_villagersDead";
    public const string STAT_DEERS_KILLED = "stat_deersKilled";

    /// <summary>
    /// Separate from the main save; each stat is stored under the tag
    /// "stats_all_time.sav?tag=&lt;stat id&gt;".
    /// </summary>
    const string SAVE_FILE_NAME = "stats_all_time.sav";

    /// <summary>
    /// Totals across all games, kept only in memory until SaveAllTimeStats writes them.
    /// </summary>
    Dictionary<string, Stat> allTimeStats;
    /// <summary>
    /// Values for the game in progress; these are what Save and Load put into the main save file.
    /// </summary>
    Dictionary<string, Stat> currentStats;
    /// <summary>
    /// Order for all positional reads and writes. Reordering or inserting entries would misread
    /// existing main save files. The warriors dead entry comes before warriors trained here, unlike
    /// the constants above.
    /// </summary>
    List<string> statList;

    public StatsManager() {
        this.allTimeStats = new Dictionary<string, Stat>();
        this.currentStats = new Dictionary<string, Stat>();
        this.statList = new List<string>{
            STAT_GAMES_STARTED,
            STAT_GAMES_ENDED,
            STAT_DAYS_SURVIVED,
            STAT_GAMES_WON,
            STAT_GAMES_LOST,
            STAT_RES_FOOD_COLLECTED,
            STAT_RES_WOOD_COLLECTED,
            STAT_RES_STONE_COLLECTED,
            STAT_ENEMIES_DEFEATED,
            STAT_HOUSES_BUILT,
            STAT_ARCHER_TOWERS_BUILT,
            STAT_TREES_BUILT,
            STAT_FARMS_BUILT,
            STAT_STONEMINES_BUILT,
            STAT_WARRIORS_DEAD,
            STAT_WARRIORS_TRAINED,
            STAT_VILLAGERS_TRAINED,
            STAT_VILLAGERS_DEAD,
            STAT_DEERS_KILLED
        };

        // Dictionary.Add throws on a repeated key, so each id must appear in statList only once.
        for (int i = 0; i < this.statList.Count; i++) {
            string statId = this.statList[i];
            this.allTimeStats.Add(statId, new Stat(statId, 0));
            this.currentStats.Add(statId, new Stat(statId, 0));
        }
    }

    public override void Initialize() {
        //NOTE: reset only the level stats
        //NOTE: we reset at the beginning here instead of when a level ends so that the
        //player continues to see the stats of the current game
        foreach(KeyValuePair<string, StatsManager.Stat> kvp in this.currentStats) {
            // The four game-count stats are skipped, so in the current table they keep adding up
            // across games rather than starting at 0.
            if(kvp.Key != STAT_GAMES_STARTED && kvp.Key != STAT_GAMES_ENDED && kvp.Key != STAT_GAMES_WON && kvp.Key != STAT_GAMES_LOST) {
                kvp.Value.Reset();
            }
        }
    }

    public override void RegisterEvents() {
        ObserveEvent(EventId.DayStarted);
        ObserveEvent(EventId.GameStarted);
        ObserveEvent(EventId.GameOver);
        ObserveEvent(EventId.ResourceDeltaChanged);
        ObserveEvent(EventId.EntityInitialized);
        ObserveEvent(EventId.EntityDied);
    }
    
    /// <summary>
    /// Unknown ids give 0 rather than throwing; GetCurrentStat below does the same.
    /// </summary>
    public int GetAllTimeStat(string statId) {
        int statValue = 0;
        if (this.allTimeStats.ContainsKey(statId)) {
            Stat stat = this.allTimeStats[statId];
            statValue = stat.Value;
        }
        return statValue;
    }

    public int GetCurrentStat(string statId) {
        int statValue = 0;
        if (this.currentStats.ContainsKey(statId)) {
            Stat stat = this.currentStats[statId];
            statValue = stat.Value;
        }
        return statValue;
    }

    public override void OnEvent(EventId eventId, GameEvent args) {
        switch (eventId) {
            case EventId.DayStarted:
                // A day counts as survived when the next one starts.
                this.IncrementStat(STAT_DAYS_SURVIVED);
                break;
            case EventId.EntityInitialized:
                Entity entity = args.Entity;
                if (entity != null) {
                    // Warriors are checked first; an entity matching several checks counts only
                    // once, under the first that fits.
                    if (EntityUtils.IsWarrior(entity)) {
                        this.IncrementStat(STAT_WARRIORS_TRAINED);
                    } else if (EntityUtils.IsVillager(entity)) {
                        this.IncrementStat(STAT_VILLAGERS_TRAINED);
                    } else if(EntityUtils.IsBuilding(entity)) {
                        BuildingType buildingType = BuildingType.Nothing;
                        // Buildings whose type cannot be read are not counted.
                        if(EntityUtils.TryGetBuildingType(entity, out buildingType)) {
                            //NOTE: increment building stat
                            string statName = null;
                            // GoldMine counts as a stone mine. Any other type, such as EmptySite,
                            // leaves statName null and counts nothing.
                            switch (buildingType) {
                                case BuildingType.House: statName = STAT_HOUSES_BUILT; break;
                                case BuildingType.BaseTurret: statName = STAT_ARCHER_TOWERS_BUILT; break;
                                case BuildingType.Farm: statName = STAT_FARMS_BUILT; break;
                                case BuildingType.Tree: statName = STAT_TREES_BUILT; break;
                                case BuildingType.GoldMine: statName = STAT_STONEMINES_BUILT; break;
                            }
                            if(!string.IsNullOrEmpty(statName)) {
                                this.IncrementStat(statName);
                            }
                        }
                        
                    }
                }
                break;

            case EventId.EntityDied:
                Entity deadEntity = args.Entity;
                if (deadEntity != null) {
                    // Enemies are counted as defeated before any other check, so an enemy warrior
                    // never counts as a warrior death.
                    if (EntityUtils.IsEnemy(deadEntity)) {
                        this.IncrementStat(STAT_ENEMIES_DEFEATED);
                    } else if (EntityUtils.IsWarrior(deadEntity)) {
                        this.IncrementStat(STAT_WARRIORS_DEAD);
                    } else if (EntityUtils.IsVillager(deadEntity)) {
                        this.IncrementStat(STAT_VILLAGERS_DEAD);
                    } else if (EntityUtils.HasTag(deadEntity, Constants.ENTITY_TAG_DEER)) {
                        this.IncrementStat(STAT_DEERS_KILLED);
                    }
                }
                break;
            
            case EventId.ResourceDeltaChanged:
                // Only gains count; spending (a zero or negative delta) is ignored. Any type other
                // than Wood or Stone counts as food. A +5 Wood delta adds 5 to the wood stat in
                // both tables.
                if (args.IntValue > 0) {
                    string resourcesStatName = STAT_RES_FOOD_COLLECTED;
                    if (args.ResourceType == ResourceType.Wood) {
                        resourcesStatName = STAT_RES_WOOD_COLLECTED;
                    } else if (args.ResourceType == ResourceType.Stone) {
                        resourcesStatName = STAT_RES_STONE_COLLECTED;
                    }
                    this.IncrementStat(resourcesStatName, args.IntValue);
                }
                break;

            case EventId.GameStarted:
                this.IncrementStat(STAT_GAMES_STARTED);
                break;

            case EventId.GameOver:
                this.IncrementStat(STAT_GAMES_ENDED);
                // BoolValue true means the game was won.
                if(args.BoolValue) {
                    this.IncrementStat(STAT_GAMES_WON);
                } else {
                    this.IncrementStat(STAT_GAMES_LOST);
                }
                break;
        }
    }

    /// <summary>
    /// Ids missing from a table are skipped without error; amount defaults to 1.
    /// </summary>
    void IncrementStat(string statId, int amount = 1) {
        //NOTE: update all time
        if (this.allTimeStats.ContainsKey(statId)) {
            Stat statAllTime = this.allTimeStats[statId];
            statAllTime.Value += amount;
        }

        //NOTE: update current game
        if (this.currentStats.ContainsKey(statId)) {
            Stat statCurrent = this.currentStats[statId];
            statCurrent.Value += amount;
        }
    }

    /// <summary>
    /// Tags absent from the file leave the value already in memory.
    /// </summary>
    public void LoadAllTimeStats() {
        for(int i = 0; i < this.statList.Count; i++) {
            string statId = this.statList[i];
            Stat stat = this.allTimeStats[statId];
            // For games won the tag is "stats_all_time.sav?tag=stat_gamesWon".
            string dbTag = string.Format("{0}?tag={1}", SAVE_FILE_NAME, statId);
            if(ES2.Exists(dbTag)) {
                stat.Value = ES2.Load<int>(dbTag);
            }
        }
    }

    public void SaveAllTimeStats() {
        for(int i = 0; i < this.statList.Count; i++) {
            string statId = this.statList[i];
            Stat stat = this.allTimeStats[statId];
            string dbTag = string.Format("{0}?tag={1}", SAVE_FILE_NAME, statId);
            // Writes every stat on each call, not just those that changed.
            ES2.Save(stat.Value, dbTag);
        }
    }


    /// <summary>
    /// Reads one int per stat in statList order from the shared save stream. It must consume
    /// exactly as many values as Save wrote, or every manager loaded after it reads shifted data.
    /// </summary>
    public void Load(ES2Reader reader) {
        for(int i = 0; i < this.statList.Count; i++) {
            string statId = this.statList[i];
            Stat stat = this.currentStats[statId];
            stat.Value = reader.Read<int>();
        }
    }

    /// <summary>
    /// Writes one int per stat in statList order; Load depends on this count and order.
    /// </summary>
    public void Save(ES2Writer writer) {
        for (int i = 0; i < this.statList.Count; i++) {
            string statId = this.statList[i];
            Stat stat = this.currentStats[statId];
            writer.Write(stat.Value);
        }
    }

    /// <summary>
    /// Mutable holder kept in the dictionaries, so changing Value on a fetched Stat updates the
    /// table entry directly.
    /// </summary>
    private class Stat {
        public string Id { get; private set; }
        public int Value { get; set; }

        public Stat(string id, int value) {
            this.Id = id;
            this.Value = value;
        }

        public void Reset() {
            this.Value = 0;
        }
    }
}
