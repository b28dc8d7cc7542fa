/*
 * Drives the game only through the host's surface. The constructor wipes the save, loads OverWorld
 * and runs one frame. Each test then clicks, presses keys or sets fields, steps whole 0.02-second
 * frames with Wait, and asserts on fields, labels and the save. Find and Labels go through
 * GameObject.Find, so they see only active objects. EnterLevel gives the OverWorld player its
 * upgrades, saves them and clicks Play.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Plays the example's own scenes through the stand-in's frame. The engine's state is static, so all tests
// are in this one class, which xunit runs one at a time, and each starts the game from a wiped save.
public class JobTests
{
    /// <summary>
    /// DeleteAll must come before Scenes.Start so the new scene reads default progress, and the
    /// time scale is reset because a paused test can leave it at 0.
    /// </summary>
    public JobTests()
    {
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Scenes.Start();
        Wait(0.02f);
    }

    static void Wait(float seconds)
    {
        // Seconds are rounded to whole frames: 0.3 seconds give (int)(15 + 0.5) = 15 frames, and a
        // quotient a hair under 15 still gives 15 rather than 14.
        for (int i = 0; i < (int)(seconds / 0.02f + 0.5f); i++)
        {
            Engine.Frame(0.02f);
        }
    }

    /// <summary>
    /// GameObject.Find gives null for an inactive or missing object, so GetComponent then throws a
    /// NullReferenceException.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static string Labels(params string[] names) => string.Join(" ", names.Select(n => Find<Text>(n).text));
    static PlayerController Player => Find<PlayerController>("Player");
    static LevelController Level => Find<LevelController>("Level");

    // A click, then the frames that show its result (a scene it loads runs its first frame).
    static void Click(string button)
    {
        Find<Button>(button).onClick.Invoke();
        // Two frames: the first ends by loading any scene the click asked for, and the second runs
        // that scene's Start and Update.
        Wait(0.04f);
    }

    static void PressEscape()
    {
        // The next frame moves the key from pressed into down, so GetKeyDown sees it during that
        // one frame only.
        Input.Press(KeyCode.Escape);
        Wait(0.02f);
    }

    static void EnterLevel(int squirrels = 1, int dmgLevel = 1)
    {
        (Player.squirrelArmySize, Player.dmgLevel) = (squirrels, dmgLevel);
        // Load throws this Player away and the level builds its own, so the values are saved
        // before Play is clicked.
        Player.SavePlayer();
        Click("Play");
    }

    static MonsterController MoveEnemyToThePlayer()
    {
        // Instantiate adds (Clone) to the names of copies, and the Enemy template itself is out of
        // the scene's list, so this finds a spawned enemy.
        var enemy = Find<MonsterController>("Enemy(Clone)");
        enemy.transform.position = new Vector2(-5.5f, -3);
        Wait(1);
        return enemy;
    }

    [Fact]
    public void StartLevel_SwitchesOnTurretsWithTheUpgradesFillsHpAndSeedsMoney()
    {
        (Player.atkSpeedLevel, Player.maxHp, Player.money) = (2, 20, 40);
        EnterLevel(squirrels: 2, dmgLevel: 3);
        Assert.Equal(new[] { true, true, false, false, false }, Level.squirrels.Select(t => t.gameObject.activeInHierarchy));
        Assert.All(Level.squirrels, t => Assert.Equal((2, 3), (t.attackSpeedLevel, t.damageLevel)));
        Assert.Equal((20f, 40), (Player.currentHp, LevelController.money));
    }

    [Fact]
    public void StartLevel_SwitchesOnAtMostFiveTurrets()
    {
        EnterLevel(squirrels: 7);
        Assert.All(Level.squirrels, t => Assert.True(t.gameObject.activeInHierarchy));
    }

    [Fact]
    public void LevelHud_ShowsTheLiveMoneyAndHp()
    {
        EnterLevel();
        (LevelController.money, Player.currentHp) = (7, 4.6f);
        Wait(0.02f);
        Assert.Equal("7 4", Labels("Money", "HP"));
    }

    [Fact]
    public void EnemyWaves_SpawnAtTheRightEdgeAndKilledOnesLeaveTheList()
    {
        EnterLevel();
        // Nothing spawns in the first 4.9 seconds, and one enemy appears near x = 8 by 5.1
        // seconds.
        Wait(4.9f);
        Assert.Empty(Level.spawnedEnemies);
        Wait(0.2f);
        var enemy = Level.spawnedEnemies.Single().transform.position;
        Assert.InRange(enemy.x, 7.8f, 8);
        Assert.InRange(enemy.y, -3.5f, -2.5f);
        Level.spawnedEnemies[0].GetComponent<MonsterController>().hp = 0;
        Wait(1.1f);
        Assert.Empty(Level.spawnedEnemies);
    }

    [Fact]
    public void EnemyWaves_NeverExceedMaxEnemies()
    {
        EnterLevel();
        Level.spawnRate = 1;
        Wait(5);
        Assert.Single(Level.spawnedEnemies);
    }

    [Fact]
    public void Boss_AppearsAfterItsTimerWithItsHpLabel()
    {
        EnterLevel();
        Level.bossSpawnTimer = 1;
        Wait(0.9f);
        Assert.Null(GameObject.Find("BossHP"));
        Wait(0.2f);
        Assert.Contains(Find<MonsterController>("Boss(Clone)").gameObject, Level.spawnedEnemies);
        Assert.Equal("30", Labels("BossHP"));
    }

    [Fact]
    public void Boss_TimerSkipsPausedTime()
    {
        EnterLevel();
        Level.bossSpawnTimer = 1;
        PressEscape();
        // While paused the time scale is 0, so deltaTime is 0 and these two seconds count for
        // nothing.
        Wait(2);
        PressEscape();
        Wait(0.9f);
        Assert.Null(Level.bossInstance);
        Wait(0.2f);
        Assert.NotNull(Level.bossInstance);
    }

    [Fact]
    public void Pause_EscapeStopsTimeAndShowsTheMenuAndAgainResumes()
    {
        EnterLevel();
        PressEscape();
        Assert.Equal(0, Time.timeScale);
        // Save and Exit are children of PauseMenu, so Find sees them only while the menu is on.
        Assert.NotNull(GameObject.Find("Save"));
        PressEscape();
        Assert.Equal(1, Time.timeScale);
        Assert.Null(GameObject.Find("Exit"));
    }

    [Fact]
    public void Turrets_FireAProjectileWithDamageLevelSquared()
    {
        EnterLevel(dmgLevel: 3);
        Wait(2.1f);
        var projectile = Find<ProjectileController>("Projectile(Clone)");
        // Damage level 3 squared gives 9.
        Assert.Equal(9, projectile.damage);
        Assert.InRange(projectile.transform.position.x, -5, -4.5f);
        Assert.Equal(0, Level.squirrels[0].state);
    }

    [Fact]
    public void Projectiles_FlyRightAtTheirSpeedAndVanishAfterTtl()
    {
        EnterLevel();
        Level.spawnRate = 100;
        Wait(2.1f);
        var projectile = Find<ProjectileController>("Projectile(Clone)");
        var x = projectile.transform.position.x;
        Wait(1);
        // The projectile moves three units in one second of 50 frames, within 0.05.
        Assert.Equal(x + 3, projectile.transform.position.x, 0.05);
        Wait(9.1f);
        // A destroyed object converts to false, so this checks that the projectile was destroyed.
        Assert.False(projectile);
    }

    [Theory]
    [InlineData(false, 19)]
    [InlineData(true, 18)]
    public void Projectiles_DamageOneOfTwoOverlappingMonstersOrBothWhenPiercing(bool pierce, float hpLeft)
    {
        EnterLevel();
        Level.squirrels[0].projectile.GetComponent<ProjectileController>().pierce = pierce;
        (Level.maxEnemies, Level.spawnRate) = (2, 0.1f);
        Wait(0.3f);
        var monsters = Level.spawnedEnemies.Select(e => e.GetComponent<MonsterController>()).ToList();
        // Both monsters stand at one point so a projectile meets them in the same frame. With 10
        // hp each, a hit of 1 on one leaves 19 in total, and a piercing hit on both leaves 18.
        monsters.ForEach(m => m.transform.position = new Vector2(0, -3));
        // Stops at the first frame in which either monster loses hp, or after 300 frames (6
        // seconds).
        for (int i = 0; i < 300 && monsters.All(m => m.hp == 10); i++)
        {
            Wait(0.02f);
        }
        Assert.Equal(hpLeft, monsters.Sum(m => m.hp));
    }

    [Fact]
    public void Monsters_WalkLeftThenAttackEveryAttackSpeed()
    {
        EnterLevel();
        Wait(5.2f);
        var enemy = Find<MonsterController>("Enemy(Clone)");
        var x = enemy.transform.position.x;
        Wait(1);
        Assert.Equal(x - 0.5f, enemy.transform.position.x, 0.02);
        MoveEnemyToThePlayer();
        // One hit of 1 takes the player from 10 to 9, and a second hit follows within two seconds.
        Assert.Equal((9f, 0), (Player.currentHp, enemy.state));
        Wait(2);
        Assert.Equal(8, Player.currentHp);
    }

    [Fact]
    public void Monsters_HitByProjectilesDieThenPayTheirReward()
    {
        EnterLevel(dmgLevel: 4);
        Wait(5.2f);
        var enemy = Find<MonsterController>("Enemy(Clone)");
        var projectile = Find<ProjectileController>("Projectile(Clone)");
        for (int i = 0; i < 300 && enemy.hp > 0; i++)
        {
            Wait(0.02f);
        }
        // Damage level 4 deals 16 to an enemy with 10 hp, leaving -6.
        Assert.Equal(-6, enemy.hp);
        Assert.False(projectile);
        Wait(0.02f);
        Assert.Equal((3, 1), (enemy.state, LevelController.money));
        Wait(1.1f);
        // The seeded 1 coin becomes 2 only after the death has played out.
        Assert.Equal(2, LevelController.money);
        Assert.False(enemy);
    }

    [Fact]
    public void Boss_KilledPaysItsRewardAndEndsTheLevelAtOnce()
    {
        EnterLevel();
        Level.bossSpawnTimer = 1;
        Wait(1.2f);
        Find<MonsterController>("Boss(Clone)").hp = 1;
        Wait(5);
        // The 1 starting coin plus the boss's reward of 20 is saved as 21.
        Assert.Equal(("OverWorld", 21), (Engine.scene, PlayerPrefs.GetInt("Money", 0)));
    }

    [Fact]
    public void PlayerDeath_RestoresHpAndLeavesTheLevel()
    {
        EnterLevel();
        var player = Player;
        player.currentHp = 0.5f;
        Wait(6.2f);
        MoveEnemyToThePlayer();
        Assert.Equal(("OverWorld", 10f), (Engine.scene, player.currentHp));
    }

    [Fact]
    public void ExitButton_SavesTheLevelsMoneyAndReturnsToOverWorld()
    {
        EnterLevel();
        LevelController.money = 42;
        PressEscape();
        Click("Exit");
        Assert.Equal(("OverWorld", 1f, "42"), (Engine.scene, Time.timeScale, Labels("Money")));
        Assert.Equal(42, PlayerPrefs.GetInt("Money", 0));
    }

    [Fact]
    public void PlayButton_LoadsTheLevelAtNormalSpeed()
    {
        Time.timeScale = 0;
        Click("Play");
        Assert.Equal(("Level", 1f), (Engine.scene, Time.timeScale));
    }

    [Fact]
    public void Progress_SavedInTheLevelIsReadBackByTheNextRun()
    {
        string[] labels = { "Money", "MaxHp", "Squirrels", "AttackSpeed", "Damage", "Spell" };
        Assert.Equal("1 10 1 1 1 0", Labels(labels));
        EnterLevel();
        (Player.money, Player.maxHp, Player.squirrelArmySize, Player.atkSpeedLevel, Player.dmgLevel, Player.abilityUnlocked) = (7, 15, 2, 3, 4, 1);
        PressEscape();
        Click("Save");
        Assert.Contains("AttackSpeed=3", File.ReadAllLines("playerprefs.txt"));
        // PlayerPrefs keeps its dictionary in memory, so this reload reads progress from there;
        // only the line above proves the file was written.
        Scenes.Start();
        Wait(0.02f);
        Assert.Equal("7 15 2 3 4 1", Labels(labels));
    }

    [Fact]
    public void Shop_ShowsPricesAndEachButtonBuysItsUpgrade()
    {
        Player.AddMoneyAndSave(20000);
        Assert.Equal("5 10 10 10 10000", Labels("MaxHpPrice", "SquirrelsPrice", "AttackSpeedPrice", "DamagePrice", "SpellPrice"));
        new[] { "btn0", "btn1", "btn2", "btn3", "btn4" }.ToList().ForEach(Click);
        // 20001 minus 5, 10, 10, 10 and 10000 leaves 9966, and each of the three 10-coin prices
        // rises to 40.
        Assert.Equal("9966 2 15 2 2 1 40 40 40", Labels("Money", "Squirrels", "MaxHp", "AttackSpeed", "Damage", "Spell",
            "SquirrelsPrice", "AttackSpeedPrice", "DamagePrice"));
        Assert.Equal(9966, PlayerPrefs.GetInt("Money", 0));
    }

    [Fact]
    public void BuyUpgrade_RefusesTooLittleMoneyASixthSquirrelASecondAbilityAndUnknownTypes()
    {
        Click("btn1");
        Assert.Equal("1 10", Labels("Money", "MaxHp"));
        Player.AddMoneyAndSave(30000);
        Player.squirrelArmySize = 5;
        Click("btn0");
        Click("btn4");
        Click("btn4");
        // The sixth squirrel and the second spell are refused, so only the first spell's 10000
        // comes off 30001, leaving 20001.
        Assert.Equal("20001 5 1", Labels("Money", "Squirrels", "Spell"));
        Player.money = 50;
        Player.BuyUpgrade(9, 1);
        // The unknown type 9 leaves money at 50 and squirrels at 5, in the player and in the save.
        Assert.Equal((50, 50, 5), (Player.money, PlayerPrefs.GetInt("Money", 0), PlayerPrefs.GetInt("Squirrels", 0)));
    }

    [Fact]
    public void ClearData_WipesTheSaveAndTheNextLoadGivesTheDefaults()
    {
        Player.AddMoneyAndSave(100);
        Click("btn0");
        Click("clearData");
        Assert.Equal("0 1 10", Labels("Money", "Squirrels", "MaxHp"));
        Assert.Equal(-1, PlayerPrefs.GetInt("Squirrels", -1));
        Click("Play");
        Assert.Equal((1, 10f), (LevelController.money, Player.currentHp));
    }

    [Fact]
    public void AddMoneyAndSave_AddsAndSavesButNeverBelowZero()
    {
        Player.AddMoneyAndSave(100);
        Player.AddMoneyAndSave(-500);
        Wait(0.02f);
        // 1 + 100 gives 101, and taking 500 would go below zero, so the money stays at 101.
        Assert.Equal(("101", 101), (Labels("Money"), PlayerPrefs.GetInt("Money", 0)));
    }
}
