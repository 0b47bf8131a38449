/*
 * Runs fixed-days games with short day and night lengths set by the test, and checks night raids,
 * victory, defeat, and how archer towers and melee raiders pick targets and land hits. StartGame
 * writes the lengths into DebugEngine.Instance between boot and the start menu, and several tests
 * then raise enemy stats on that same instance. Hits are collected by observers registered with
 * the event manager for EntityDamaged and EntityWeaponReadyToFire. Hold pins a raider in place
 * frame by frame, so that its range and facing are set exactly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests
{
    // A new fixed-days game whose days and nights last the given seconds, set as the game's own settings before it reads them.
    static void StartGame(int secsInDay, int secsInNight)
    {
        Game.NewDataFolder();
        Game.Log.Clear();
        Player.Boot("Loader", 1);
        while (DebugEngine.Instance == null)
        {
            Player.Step();
        }
        DebugEngine.Instance.gameSecsInDay = secsInDay;
        DebugEngine.Instance.extraGameSecsInFirstDay = 0;
        DebugEngine.Instance.gameSecsInNight = secsInNight;
        Player.Run(8f);
        Game.Click("Start");
        Player.Run(1f);
        Game.Click("FixedDays");
        Player.Run(3f);
        // Unlike Game.StartNewGame, Close is clicked without checking that the info popup shows,
        // so Game.Click fails the test if it is missing.
        Game.Click("Close");
    }

    static List<Entity> Raiders()
    {
        return Context.Me.TeamManager.GetTeam(TeamID.Enemy).EntityList.Where(e => e.TypeId == "charEnemy" && e.IsActive).ToList();
    }

    static bool ShowsHealthBar(Entity entity)
    {
        HealthComponent health = entity.Get<HealthComponent>();
        // A bar counts only if it is an active healthbar clone whose Bar image fill equals the
        // entity's current health divided by its max health.
        return Player.AllSceneObjects().Any(o => o.name == "Healthbar(Clone)" && o.activeInHierarchy
            && Mathf.Approximately(o.transform.Find("Bar").GetComponent<Image>().fillAmount, health.CurHealth / health.MaxHealth));
    }

    [Fact]
    public void ANightsWaveComesFightsAndIsDefeated()
    {
        // With 2-second days, the test expects night within three more seconds, and the whole wave
        // between 30 and 36 units from the origin.
        StartGame(2, 30);
        Player.Run(3f);

        Assert.False(Context.Me.DayNightManager.IsDay);
        List<Entity> wave = Raiders();
        Assert.NotEmpty(wave);
        Assert.All(wave, e => Assert.InRange(e.Position.magnitude, 30f, 36f));
        Assert.EndsWith("Enemies: " + wave.Count, Game.Text("NotificationText"));

        Player.Run(16f);
        // Sixteen seconds are expected to be enough to defeat every raider, each counted in
        // stat_enemiesDefeated, and the chief or the tower must have taken damage.
        Assert.All(wave, e => Assert.False(e.IsActive));
        Assert.Equal(wave.Count, Context.Me.StatsManager.GetCurrentStat("stat_enemiesDefeated"));
        HealthComponent chief = Context.Me.PlayerManager.Player.Get<HealthComponent>();
        HealthComponent tower = Game.Friendly("bldArcherTower").First().Get<HealthComponent>();
        Assert.True(chief.CurHealth < chief.MaxHealth || tower.CurHealth < tower.MaxHealth);

        // Five seconds later, the defeated raiders must be gone from the enemy team list and their
        // objects deactivated.
        Player.Run(5f);
        Assert.Empty(wave.Intersect(Context.Me.TeamManager.GetTeam(TeamID.Enemy).EntityList));
        Assert.All(wave, e => Assert.False(e.GO.activeSelf));
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void SurvivingTheDaysWinsAndExitReturnsToTheStartMenu()
    {
        // With one-second days and nights, the test expects 'days: 2/5' after 4.5 seconds and
        // victory 6.5 seconds after that.
        StartGame(1, 1);
        string saveFile = Path.Combine(Application.persistentDataPath, "vikingvillage.sav");
        // Losing application focus is expected to write the save file, and the victory is expected
        // to remove it.
        Player.SendMessageToAll("OnApplicationFocus", false);
        Assert.True(File.Exists(saveFile));

        Player.Run(4.5f);
        Assert.Equal("days: 2/5", Game.Text("ShipProgressText"));
        Assert.False(Game.Shows("GameOverPopup"));

        Player.Run(6.5f);
        Assert.Equal("Victory!", Game.Text("TitleText"));
        Assert.Equal("5", Game.Text("DaysSurvivedText"));
        Assert.False(File.Exists(saveFile));
        // The all-time counts can be exact because StartGame gave this run a new data folder.
        Assert.Equal(1, ES2.Load<int>("stats_all_time.sav?tag=stat_gamesWon"));
        Assert.Equal(5, ES2.Load<int>("stats_all_time.sav?tag=stat_daysSurvived"));

        Game.Click("Exit");
        Player.Run(3f);
        Assert.Contains("button Start \"Start\"", Game.Screen());
        Assert.False(Game.Shows("GameOverPopup"));
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void TheTownCenterFallingIsADefeat()
    {
        StartGame(1, 30);
        // Enemy attack and health are raised after the game has started, and the raiders of the
        // first night are expected to destroy the town center within 20 seconds.
        DebugEngine.Instance.enemyAttack = 1000f;
        DebugEngine.Instance.enemyHealth = 10000f;
        Entity townCenter = Game.Friendly("bldTownCenter").First();

        Player.Run(20f);
        Assert.False(townCenter.IsActive);
        Assert.Equal("Defeat", Game.Text("TitleText"));
        Assert.Equal(1, ES2.Load<int>("stats_all_time.sav?tag=stat_gamesLost"));
        Assert.Empty(Game.Errors());
    }

    [Fact]
    public void ATowerShootsItsAttackerFirstElseTheNearestEnemyInSight()
    {
        StartGame(30, 30);
        Entity tower = Game.Friendly("bldArcherTower").First();
        TargetComponent targeting = tower.Get<TargetComponent>();
        var hits = new List<float>();
        Context.Me.EventManager.RegisterObserver(EventId.EntityDamaged, (id, args) =>
        {
            var hit = (DamageReceivedEvent)args;
            if (hit.Attacker == tower) hits.Add(hit.Damage);
        });

        // The test expects this first raider, at (15, 0, -20), to be out of the tower's sight, so
        // the tower has no target.
        Context.Me.SpawnManager.SpawnEnemy("charEnemy", new Vector3(15f, 0f, -20f));
        Player.Run(0.6f);
        Assert.Null(targeting.Target);

        // Of the two raiders in sight, the test expects the one at (4, 0, -6) to be picked as the
        // nearer one.
        Entity far = Context.Me.SpawnManager.SpawnEnemy("charEnemy", new Vector3(0f, 0f, -16f));
        Entity near = Context.Me.SpawnManager.SpawnEnemy("charEnemy", new Vector3(4f, 0f, -6f));
        Player.Run(0.6f);
        Assert.Same(near, targeting.Target);

        // Once far deals damage to the tower, it must become the target within a single frame,
        // ahead of the nearer raider.
        tower.Get<HealthComponent>().TakeDamage(1f, far);
        Player.Step();
        Assert.Same(far, targeting.Target);
        Player.Run(3f);
        Assert.NotEmpty(hits);
        Assert.All(hits, damage => Assert.Equal(tower.Get<WeaponComponent>().AttackPower, damage));
        Assert.Empty(Game.Errors());
    }

    // Keeps a unit at a spot, turned one way, for a while: its own moves and turns are undone each frame.
    static void Hold(Entity entity, Vector3 position, Vector3 facing, float seconds)
    {
        // The loop counts 30 frames a second, so 1.5 seconds gives 45 steps; position and rotation
        // are reset before each step, so the unit's own moves never take effect.
        for (int i = 0; i < seconds * 30f; i++)
        {
            entity.GO.transform.position = position;
            entity.GO.transform.rotation = Quaternion.LookRotation(facing);
            Player.Step();
        }
    }

    [Fact]
    public void AMeleeBlowNeedsTheTargetInRangeAndInFrontAndLandsOnTheAttackEvent()
    {
        StartGame(30, 30);
        DebugEngine.Instance.enemyHealth = 1000f;
        Entity raider = Context.Me.SpawnManager.SpawnEnemy("charEnemy", new Vector3(0f, 0f, -11f));
        var swings = new List<Vector3>();
        var blows = new List<Vector2>();
        Entity struck = null;
        Context.Me.EventManager.RegisterObserver(EventId.EntityWeaponReadyToFire, (id, args) =>
        {
            if (args.Entity != raider) return;
            Vector3 toTarget = raider.Get<TargetComponent>().Target.Position - raider.Position;
            // Each swing records the time, the distance to the target, and the cosine between the
            // raider's forward direction and the direction to its target.
            swings.Add(new Vector3(Time.time, toTarget.magnitude, Vector3.Dot(raider.Transform.forward, toTarget.normalized)));
        });
        Context.Me.EventManager.RegisterObserver(EventId.EntityDamaged, (id, args) =>
        {
            var blow = (DamageReceivedEvent)args;
            if (blow.Attacker != raider) return;
            blows.Add(new Vector2(Time.time, blow.Damage));
            struck = blow.Entity;
        });

        // The raider is held first at z = -11 facing +z, then at z = -7.5 facing -z; no swing may
        // come from either hold, the first by distance and the second by facing.
        Hold(raider, new Vector3(0f, 0f, -11f), Vector3.forward, 1.5f);
        Assert.Same(Game.Friendly("bldArcherTower").First(), raider.Get<TargetComponent>().Target);
        Hold(raider, new Vector3(0f, 0f, -7.5f), Vector3.back, 1.5f);
        Assert.Empty(swings);

        // Once released, the raider must land blows, each 0.25 to 0.35 seconds after a swing, each
        // for AttackPower, and only from swings within WeaponRange with a facing cosine above 0.9.
        Player.Run(2f);
        Assert.NotEmpty(blows);
        Assert.All(swings, s => Assert.True(s.y <= raider.Get<WeaponComponent>().WeaponRange && s.z > 0.9f));
        Assert.All(blows, b => Assert.Contains(swings, s => b.x - s.x > 0.25f && b.x - s.x < 0.35f));
        Assert.All(blows, b => Assert.Equal(raider.Get<WeaponComponent>().AttackPower, b.y));
        Assert.True(ShowsHealthBar(struck));
    }
}
