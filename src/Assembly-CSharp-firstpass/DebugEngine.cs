/*
 * Central store for game length, resources, camera, unit stats and UI switches. Its inspector
 * defaults can be overwritten by Unity Remote Settings whenever an update arrives. Awake publishes
 * the instance, decides from the bundle identifier whether this is the free build, loads any saved
 * unlock flag and subscribes to remote updates. IsUnlockedVersion combines those two flags; it
 * chooses the number of days to win and gates the purchase calls, which go through a PurchaserIAP
 * on the same GameObject. After each remote update a RemoteSettingsUpdated event is sent through
 * the event manager.
 */
using UnityEngine;
using System;

public class DebugEngine : MonoBehaviour {

    [Header("Game Time & Days")]
    public int daysLeftToWin = 5;
    public int daysLeftToWinFreeVersion = 5;
    public int gameSecsInDay = 10;
    public int extraGameSecsInFirstDay = 10;
    public int gameSecsInNight = 10;

    [Header("Enemies")]
    public bool spawnEnemies = true;

    [Header("Day/Night")]
    public bool isDayNightEnabled = true;
    public float debugDayNightTime = 0.25f;
    public Color dayProgressBarColor;
    public Color nightProgressBarColor;

    [Header("Resources")]
    public int resourceMultiplier = 1;
    public int resourceFoodMax = 100;
    public int resourceWoodMax = 100;
    public int resourceGoldMax = 100;
    public int resourceFood = 30;
    public int resourceWood = 30;
    public int resourceGold = 30;

    [Header("3rd Person Camera")]
    public float thirdPersonCamFollowDistance = 4.0f;
    public float thirdPersonCamHeight = 3.0f;

    [Header("Unit Stats Remote Settings")]
    public float enemyHealth = -1;
    public float enemyAttack = -1;
    public float enemyMaxHealth = -1;
    public float enemyMaxAttack = -1;
    public float enemyMaxHealthHard = -1;
    public float enemyMaxAttackHard = -1;
    public float enemyHealthIncreaseInInfiniteMode = 0.1f;
    public float enemyAttackIncreaseInInfiniteMode = 0.1f;
    public float enemyHealthIncreaseInInfiniteModeHard = 0.2f;
    public float enemyAttackIncreaseInInfiniteModeHard = 0.2f;
    public float enemyNumIncrementPerDay = 1f;
    public float enemyNumIncrementPerDayHard = 1.3f;
    public int maxEnemies = 10;
    public int maxEnemiesHard = 15;
    public float warriorAttack = -1;
    public float warriorHealth = -1;
    public float villagerHealth = -1;
    
    public float creepRespawnTimeMin = 10;
    public float creepRespawnTimeMax = 40;

    public bool showLeaderboardButton = true;
    public bool showAchievementsButton;

    public bool skipStartMenu;

    public bool incrementEnemyDifficultyInAllModes;

    public bool showToggleViewButtonOnNonMobilePlatform;
    public bool overrideRemoteSettingsInEditor;

    public float capturedHealthStatMultiplier = 1.2f;
    public float capturedAttackStatMultiplier = 1.2f;
    public float capturedVisionRangeMultiplier = 1.5f;
    public float closestTeammateAttackerVisionMultiplier = 4;
    public int daysAfterRateGameButtonShown = 5;
    public bool rateButtonRedirectToAppStorePage = true;

    public float standaloneZoomAmountMouseWheel = 0.5f;

    public bool followPlayerTopDownView = true;

    public static DebugEngine Instance { get; private set; }
    public bool ShouldPlayAppIntro { get; set; }
    public bool IsFreeVersion { get; private set; }
    public bool IsFreeVersionUnlocked { get; private set; }

    public void Awake() {
        Instance = this;
        ShouldPlayAppIntro = true;
        string bundleId = Application.identifier;
        // A null or empty identifier counts as the full build, because both suffix checks are
        // skipped.
        IsFreeVersion = !string.IsNullOrEmpty(bundleId) && (bundleId.EndsWith("free") || bundleId.EndsWith("mac"));//free version or mac target demo version.
        Debug.LogFormat("Application Identifier: {0}", bundleId);

        // The unlock flag is reset here and only then loaded. This must happen after IsFreeVersion
        // is set, since TryCheckingIfFreeVersionUnlocked reads it to return early on full builds.
        IsFreeVersionUnlocked = false;
        TryCheckingIfFreeVersionUnlocked();

        // From here on, every Remote Settings update runs HandleRemoteUpdate, which overwrites the
        // fields below with remote values where they are present.
        RemoteSettings.Updated += HandleRemoteUpdate;

        string iapPriceString = GetUnlockIAPPriceString();
        Debug.LogFormat("IAP Price: {0}", iapPriceString);
    }

    /// <summary>
    /// True for the full build, or for the free build once it is unlocked. A free build that is
    /// still locked is the only false case.
    /// </summary>
    public bool IsUnlockedVersion() {
        return !IsFreeVersion || (IsFreeVersion && IsFreeVersionUnlocked);
    }

    /// <summary>
    /// Only free builds load the flag. If nothing was saved under the tag, IsFreeVersionUnlocked
    /// keeps its current value, which is false at startup.
    /// </summary>
    public void TryCheckingIfFreeVersionUnlocked() {
        if (!IsFreeVersion) return;

        string tag = Utils.GetUnlockFreeVersionTag("pref_is_done");
        if (ES2.Exists(tag)) {
            IsFreeVersionUnlocked = ES2.Load<bool>(tag);
        }
    }

    /// <summary>
    /// Does nothing when no PurchaserIAP sits on this GameObject or when the game is already
    /// unlocked.
    /// </summary>
    public void PurchaseFullVersion() {
        PurchaserIAP purchaseIAP = gameObject.GetComponent<PurchaserIAP>();
        if (purchaseIAP != null) {
            if (!IsUnlockedVersion()) {
                purchaseIAP.BuyFullGame();
            }
        }
    }

    /// <summary>
    /// Uses the same guards as PurchaseFullVersion: it needs a PurchaserIAP on this object and a
    /// locked build.
    /// </summary>
    public void RestorePurchases() {
        PurchaserIAP purchaseIAP = gameObject.GetComponent<PurchaserIAP>();
        if (purchaseIAP != null) {
            if (!IsUnlockedVersion()) {
                purchaseIAP.RestorePurchases();
            }
        }
    }

    /// <summary>
    /// Returns an empty string when there is no PurchaserIAP on this GameObject.
    /// </summary>
    public string GetUnlockIAPPriceString() {
        string result = string.Empty;
        PurchaserIAP purchaseIAP = gameObject.GetComponent<PurchaserIAP>();
        if (purchaseIAP != null) {
            result = purchaseIAP.GetPriceStringForGameUnlock();
        }
        return result;
    }

    /// <summary>
    /// Ignored on full builds. It sets the flag in memory and saves it under the same tag
    /// TryCheckingIfFreeVersionUnlocked reads, so it survives restarts. It then notifies listeners,
    /// but only if the Context and its event manager already exist.
    /// </summary>
    public void UnlockFreeVersion() {
        if (!IsFreeVersion) return;

        IsFreeVersionUnlocked = true;

        ES2.Save<bool>(true, Utils.GetUnlockFreeVersionTag("pref_is_done"));

        if (Context.Me != null && Context.Me.EventManager != null) {
            Context.Me.EventManager.SendEvent(EventId.AppFreeVersionUnlocked);
        }
    }

    /// <summary>
    /// Only Android can report false. A shader level of 30 or lower, no shadow support, or 256 MB
    /// or less of graphics memory each turns advanced graphics off; every other platform gets true.
    /// </summary>
    public bool HasAdvancedGraphics() {
        bool result = true;

        if (Application.platform == RuntimePlatform.Android) {
            if (SystemInfo.graphicsShaderLevel <= 30
            || !SystemInfo.supportsShadows
            || SystemInfo.graphicsMemorySize <= 256) {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// Each lookup passes the field's current value as the fallback, so a key missing from the
    /// remote data leaves that field unchanged.
    /// </summary>
    private void HandleRemoteUpdate() {
        daysLeftToWin = RemoteSettings.GetInt("prop_days_total", daysLeftToWin);
        daysLeftToWinFreeVersion = RemoteSettings.GetInt("prop_days_total_free_version", daysLeftToWinFreeVersion);
        gameSecsInDay = RemoteSettings.GetInt("prop_day_duration_secs", gameSecsInDay);
        extraGameSecsInFirstDay = RemoteSettings.GetInt("prop_extra_game_secs_first_day", extraGameSecsInFirstDay);
        gameSecsInNight = RemoteSettings.GetInt("prop_night_duration_secs", gameSecsInNight);
        enemyNumIncrementPerDay = RemoteSettings.GetFloat("prop_enemy_increment_per_day", enemyNumIncrementPerDay);
        enemyNumIncrementPerDayHard = RemoteSettings.GetFloat("prop_enemy_increment_per_day_hard", enemyNumIncrementPerDayHard);
        maxEnemies = RemoteSettings.GetInt("prop_max_enemies", maxEnemies);
        maxEnemiesHard = RemoteSettings.GetInt("prop_max_enemies_hard", maxEnemiesHard);

        resourceFood = RemoteSettings.GetInt("prop_res_food_initial", resourceFood);
        resourceWood = RemoteSettings.GetInt("prop_res_wood_initial", resourceWood);
        resourceGold = RemoteSettings.GetInt("prop_res_stone_initial", resourceGold);
        resourceFoodMax = RemoteSettings.GetInt("prop_res_food_max", resourceFoodMax);
        resourceWoodMax = RemoteSettings.GetInt("prop_res_wood_max", resourceWoodMax);
        resourceGoldMax = RemoteSettings.GetInt("prop_res_gold_max", resourceGoldMax);

        thirdPersonCamFollowDistance = RemoteSettings.GetFloat("prop_3rd_cam_follow_distance", thirdPersonCamFollowDistance);
        thirdPersonCamHeight = RemoteSettings.GetFloat("prop_3rd_cam_follow_height", thirdPersonCamHeight);

        enemyHealth = RemoteSettings.GetFloat("prop_unit_enemy_health", enemyHealth); 
        enemyAttack = RemoteSettings.GetFloat("prop_unit_enemy_attack", enemyAttack);
        enemyMaxHealth = RemoteSettings.GetFloat("prop_unit_enemy_health_max", enemyMaxHealth);
        enemyMaxAttack = RemoteSettings.GetFloat("prop_unit_enemy_attack_max", enemyMaxAttack);
        enemyMaxHealthHard = RemoteSettings.GetFloat("prop_unit_enemy_health_max_hard", enemyMaxHealthHard);
        enemyMaxAttackHard = RemoteSettings.GetFloat("prop_unit_enemy_attack_max_hard", enemyMaxAttackHard);
        enemyHealthIncreaseInInfiniteMode = RemoteSettings.GetFloat("prop_unit_enemy_health_inc_infinite_mode", enemyHealthIncreaseInInfiniteMode);
        enemyAttackIncreaseInInfiniteMode = RemoteSettings.GetFloat("prop_unit_enemy_attack_inc_infinite_mode", enemyAttackIncreaseInInfiniteMode);
        enemyHealthIncreaseInInfiniteModeHard = RemoteSettings.GetFloat("prop_unit_enemy_health_inc_infinite_mode_hard", enemyHealthIncreaseInInfiniteModeHard);
        enemyAttackIncreaseInInfiniteModeHard = RemoteSettings.GetFloat("prop_unit_enemy_attack_inc_infinite_mode_hard", enemyAttackIncreaseInInfiniteModeHard);

        warriorAttack = RemoteSettings.GetFloat("prop_unit_warrior_attack", warriorAttack);
        warriorHealth = RemoteSettings.GetFloat("prop_unit_warrior_health", warriorHealth);
        villagerHealth = RemoteSettings.GetFloat("prop_unit_villager_health", villagerHealth);

        showLeaderboardButton = RemoteSettings.GetBool("prop_ui_show_leaderboard_button", showLeaderboardButton);
        showAchievementsButton = RemoteSettings.GetBool("prop_ui_show_achievements_button", showAchievementsButton);

        incrementEnemyDifficultyInAllModes = RemoteSettings.GetBool("prop_should_increase_enemy_difficulty_all_modes", incrementEnemyDifficultyInAllModes);

        creepRespawnTimeMin = RemoteSettings.GetFloat("prop_creep_respawn_time_min", creepRespawnTimeMin);
        creepRespawnTimeMax = RemoteSettings.GetFloat("prop_creep_respawn_time_max", creepRespawnTimeMax);

        capturedAttackStatMultiplier = RemoteSettings.GetFloat("prop_capturable_attack_stat_multiplier", capturedAttackStatMultiplier);
        capturedHealthStatMultiplier = RemoteSettings.GetFloat("prop_capturable_health_stat_multiplier", capturedHealthStatMultiplier);
        capturedVisionRangeMultiplier = RemoteSettings.GetFloat("prop_capturable_vision_stat_multiplier", capturedVisionRangeMultiplier);
        closestTeammateAttackerVisionMultiplier = RemoteSettings.GetFloat("prop_closest_teammate_attacker_vision_multiplier", closestTeammateAttackerVisionMultiplier);

        daysAfterRateGameButtonShown = RemoteSettings.GetInt("prop_days_rate_game_button_shown", daysAfterRateGameButtonShown);
        
        showToggleViewButtonOnNonMobilePlatform = RemoteSettings.GetBool("prop_show_toggle_view_button_on_non_mobile_platform", showToggleViewButtonOnNonMobilePlatform);

        rateButtonRedirectToAppStorePage = RemoteSettings.GetBool("prop_rate_button_redirect_appstore_page", rateButtonRedirectToAppStorePage);

        standaloneZoomAmountMouseWheel = RemoteSettings.GetFloat("prop_standalone_mouse_wheel_zoom_amount", standaloneZoomAmountMouseWheel);

        // The event is sent only after every field above has been assigned, so listeners read the
        // new values. It is skipped while the Context or its event manager does not exist yet.
        if (Context.Me != null && Context.Me.EventManager != null) {
            Context.Me.EventManager.SendEvent(EventId.RemoteSettingsUpdated);
        }
    }

    /// <summary>
    /// For example, a locked free build with daysLeftToWinFreeVersion set to 5 returns 5, whatever
    /// daysLeftToWin holds.
    /// </summary>
    public int GetDaysLeftToWin() {
        return IsUnlockedVersion() ? daysLeftToWin : daysLeftToWinFreeVersion;
    }

    public void Update() {
    }
}
