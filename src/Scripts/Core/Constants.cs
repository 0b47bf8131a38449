/// <summary>
/// Holds shared tuning numbers and the string keys used across the game: layer, tag, resource path,
/// save file, sheet, preference, leaderboard and achievement identifiers. The int and float values
/// are plain static fields, so unlike the const strings they can be reassigned at runtime and every
/// reader sees the change. The const values are fixed at compile time. LAYER_USER_INPUT is the
/// layer name that the first-person input raycasts against.
/// </summary>
public static class Constants
{
    #region Public Static Fields

    public static int GAME_TIME_SECS = 170;

    public static int MAX_RESOURCE_COINS = 100;
    public static int MAX_RESOURCE_FOOD = 100;
    public static int MAX_RESOURCE_WOOD = 100;
    public static int START_RESOURCE_COINS = 20;
    public static int START_RESOURCE_FOOD = 20;
    public static int START_RESOURCE_WOOD = 20;

    public static float BUILDING_REACHED_DISTANCE_SQR_CHECK = 0.7f;

    public const string SAVE_PREFS_FILE_NAME = "prefs.sav";
    public const string UNLOCK_FREE_VERSION_FILE_NAME = "extra.sav";

    public const string ASSET = "Asset";

    public const string LAYER_USER_INPUT = "Clickable";
    public const string LAYER_PLAYER_CHARACTER = "Player";

    public const string TAG_GROUND = "Ground";

    public const string RESOURCES_ENTITIES = "Prefabs/Entities/";
    public const string RESOURCES_VFX = "Prefabs/VFX/";
    public const string RESOURCES_UI = "Prefabs/UI/";
    public const string RESOURCES_SPRITES = "Sprites/";

    public const string CAMERA_CONTAINER = "CameraContainer";

    public const string METADATA_UID = "ID";

    public const string SHEET_CONSTANTS = "Constants";
    public const string SHEET_ENTITIES = "Entities";
    public const string SHEET_COSTS = "Costs";
    public const string SHEET_LEVELS = "Levels";
    public const string SHEET_VFX = "VFX";

    public const string PLAYER_PREFS_HIGHSCORE = "hop_HighScore";
    public const string PLAYER_PREFS_TOGGLE_SOUND = "hop_ToggleSound";
    public const string LEADERBOARD_INFINITE_DAYS_ID = "vikingvillage.leaderboard.infinite.days";
    public const string LEADERBOARD_INFINITE_DAYS_HARD_ID = "vikingvillage.leaderboard.infinite.days.hard";

    public const string ACHIEVEMENT_SURVIVED_DAY_1 = "vikingvillage.achievement.survived.days.1";
    public const string ACHIEVEMENT_SURVIVED_DAY_5 = "vikingvillage.achievement.survived.days.5";
    public const string ACHIEVEMENT_SURVIVED_DAY_10 = "vikingvillage.achievement.survived.days.10";

    /// <summary>
    /// Holds the same key text as PLAYER_PREFS_HIGHSCORE, so changing one without the other makes
    /// the two keys differ.
    /// </summary>
    public const string ICLOUD_HIGHSCORE = "hop_HighScore";

    public const string ENTITY_TAG_DEER = "Deer";
    #endregion

    #region Public Readonly Fields
    /// <summary>
    /// Despite the region name these are const, not readonly, so their values are compiled into
    /// every caller.
    /// </summary>
    public const string VAR_ENTITY = "Entity";

    public const bool EMULATE_MOBILE_ON_EDITOR = true;
    #endregion
}
