// The host's part of the scenes: builds each scene's objects in code and wires their fields, as Unity's scene files would.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the objects of both scenes in code and fills the scripts' reference fields by hand. Start
/// registers one builder for OverWorld and one for the level, then loads OverWorld at once; any
/// later load runs the matching builder again on an emptied scene. Add creates each object at a
/// position and returns its one component. The projectile and both monsters become templates, taken
/// out of the scene so that only their run-time copies act, while the turrets and the pause menu
/// start switched off.
/// </summary>
public static class Scenes
{
    public const string Level = "Level";

    // Registers both scenes and opens OverWorld, as the game starts.
    public static void Start()
    {
        Engine.Register("OverWorld", OverWorld);
        Engine.Register(Level, BuildLevel);
        // Load calls the builder straight away, so both scenes must be registered before it.
        Engine.Load("OverWorld");
    }

    static void OverWorld()
    {
        var player = Add<PlayerController>("Player", new Vector2(-6, -3));
        var shop = Add<ShopController>("Shop");
        shop.player = player;
        shop.moneyText = Add<Text>("Money");
        shop.maxHpValue = Add<Text>("MaxHp");
        shop.maxHpPrice = Add<Text>("MaxHpPrice");
        shop.squirrelsValue = Add<Text>("Squirrels");
        shop.squirrelsPrice = Add<Text>("SquirrelsPrice");
        shop.atkSpeedValue = Add<Text>("AttackSpeed");
        shop.atkSpeedPrice = Add<Text>("AttackSpeedPrice");
        shop.damageValue = Add<Text>("Damage");
        shop.damagePrice = Add<Text>("DamagePrice");
        shop.spellValue = Add<Text>("Spell");
        shop.spellPrice = Add<Text>("SpellPrice");
        shop.btn0 = Add<Button>("btn0");
        shop.btn1 = Add<Button>("btn1");
        shop.btn2 = Add<Button>("btn2");
        shop.btn3 = Add<Button>("btn3");
        shop.btn4 = Add<Button>("btn4");
        shop.clearData = Add<Button>("clearData");
        var menu = Add<NavigateMenu>("Menu");
        // With no parent, Play stays visible and can be found for as long as the scene lives.
        Button("Play", () => menu.SwitchScene(Level), null);
    }

    static void BuildLevel()
    {
        var player = Add<PlayerController>("Player", new Vector2(-6, -3));
        var level = Add<LevelController>("Level");
        player.currentLevel = level;
        level.player = player;
        level.moneyCount = Add<Text>("Money");
        level.currentHealth = Add<Text>("HP");
        level.bossHealth = Add<Text>("BossHP");
        // The boss label starts off, so GameObject.Find cannot see it until something switches it
        // on.
        level.bossHealth.gameObject.SetActive(false);

        var projectile = Add<ProjectileController>("Projectile");
        // The box goes on before Template so that every Instantiate copy gets its own copy of it.
        projectile.gameObject.AddComponent<Collider2D>().size = new Vector2(0.5f, 0.5f);
        Engine.Template(projectile.gameObject);

        level.squirrels = new List<TurretController>();
        for (int i = 0; i < 5; i++)
        {
            // Turret i stands at y = -3.4 + 0.2i, so the five run from -3.4 up to -2.6 in a column
            // at x = -5.
            var turret = Add<TurretController>("Squirrel" + i, new Vector2(-5, -3.4f + 0.2f * i));
            turret.player = player;
            turret.projectile = projectile.gameObject;
            // Setting the animator's State to 1 later makes the host call these two methods, in
            // this order, on the turret's behaviours.
            turret.gameObject.AddComponent<Animator>().clips[1] = new[] { "SpawnProjectile", "OnAttackAnimationEnd" };
            turret.gameObject.SetActive(false);
            level.squirrels.Add(turret);
        }

        // The enemy keeps the default values, while the boss then overrides hp, damage, reward and
        // position on its own template.
        level.enemy = Monster("Enemy", 1, level).gameObject;
        var boss = Monster("Boss", 2, level);
        boss.hp = boss.maxHp = 30;
        boss.damage = 2;
        boss.moneyReward = 20;
        boss.transform.position = new Vector2(8, -3);
        level.bossPrefab = boss.gameObject;

        level.pauseMenu = new GameObject("PauseMenu");
        // Save and Exit are children of the pause menu, so switching the menu off also hides them
        // from Find and from the frame.
        Button("Save", level.SavePlayer, level.pauseMenu);
        var navigate = level.pauseMenu.AddComponent<NavigateMenu>();
        navigate.level = level;
        Button("Exit", () => navigate.SwitchScene("OverWorld"), level.pauseMenu);
        level.pauseMenu.SetActive(false);
    }

    static MonsterController Monster(string name, int type, LevelController level)
    {
        var monster = Add<MonsterController>(name);
        monster.type = type;
        monster.currentLevel = level;
        monster.target = level.player.gameObject;
        monster.gameObject.AddComponent<Collider2D>().size = new Vector2(1, 2);
        monster.gameObject.AddComponent<Animator>().clips[1] = new[] { "AttackHit", "AttackEnded" };
        Engine.Template(monster.gameObject);
        return monster;
    }

    static void Button(string name, UnityAction onClick, GameObject parent)
    {
        var button = Add<Button>(name);
        button.transform.parent = parent?.transform;
        button.onClick.AddListener(onClick);
    }

    static T Add<T>(string name, Vector2 position = default) where T : Component, new()
    {
        var o = new GameObject(name);
        o.transform.position = position;
        return o.AddComponent<T>();
    }
}
