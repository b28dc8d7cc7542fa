/*
 * Runs one level: it spawns enemies at a fixed interval up to a cap, spawns a single boss once
 * enough level time has passed, drives the pause menu, and refreshes the money and health labels
 * each frame. Start copies the player's saved upgrades onto the squirrel turrets and seeds the
 * static money total, which monsters add to as they die. ExitLevel writes that total back to the
 * player, saves it, and loads the overworld scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelController : MonoBehaviour
{
    public GameObject enemy;
    public GameObject bossPrefab;
    public GameObject bossInstance;
    /// <summary>
    /// Holds every live enemy and the boss. Destroyed entries are pruned each frame so the count
    /// checked against maxEnemies stays accurate.
    /// </summary>
    public List<GameObject> spawnedEnemies;

    public Vector2 spawnRangeY = new Vector2(-2.5f, -3.5f);
    public float spawnRate = 5;
    public float bossSpawnTimer = 60;
    private float timeSinceLastSpawn = 0;
    public int maxEnemies = 1;

    private float startTime = 0;

    /// <summary>
    /// Static so monsters can add rewards without a reference to the level. It reaches the player
    /// only when ExitLevel copies it.
    /// </summary>
    public static int money = 0;

    private bool bossSpawned = false;
    public bool paused = false;

    public GameObject pauseMenu;

    public Text moneyCount;
    public Text currentHealth;
    public Text bossHealth;

    public PlayerController player;

    public List<TurretController> squirrels;

    // Start is called before the first frame update

    private void Start()
    {
        for(int i = 0; i < player.squirrelArmySize; i++)
        {
            // Caps active turrets at five, indices 0 to 4, which matches the shop's squirrel
            // limit.
            if(i > 4)
            {
                break;
            }
            squirrels[i].gameObject.SetActive(true);
        }

        spawnedEnemies = new List<GameObject>();
        player.currentHp = player.maxHp;
        money = player.money;

        squirrels.ForEach((squirrel) =>
        {
            squirrel.attackSpeedLevel = player.atkSpeedLevel;
            squirrel.damageLevel = player.dmgLevel;
        });
    }

    // Update is called once per frame
    void Update()
    {
        // Accumulates scaled time, so it stops while paused because timeScale is 0.
        startTime += Time.deltaTime;

        if (moneyCount)
        {
            moneyCount.text = money.ToString();
            Debug.Log(player.currentHp);
            currentHealth.text = ((int)player.currentHp) + "";
        }

        HandleInput();
        Spawn();

        // Clean up killed enemies from the list

        RemoveMissing();
    }

    private void RemoveMissing()
    {
        // Walks backwards so RemoveAt doesn't shift entries that haven't been visited yet. Unity's
        // null comparison also matches destroyed objects.
        for (int i = spawnedEnemies.Count - 1; i >=0 ; i--)
        {
            if (spawnedEnemies[i] == null)
            {
                spawnedEnemies.RemoveAt(i);
            }
        }
    }

    private void HandleInput()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Pause the game if it is not paused
            if(!paused)
            {
                Pause();
            }
            // Resume the game if it is paused
            else
            {
                Resume();
            }
        }
    }

    private void Pause()
    {
        Time.timeScale = 0;
        paused = true;

        pauseMenu.SetActive(paused);
    }

    private void Resume()
    {
        Time.timeScale = 1;
        paused = false;

        pauseMenu.SetActive(paused);
    }

    public void ExitLevel()
    {
        player.money = money;

        player.SavePlayer();

        SceneManager.LoadScene("OverWorld");
    }

    public void SavePlayer()
    {
        player.SavePlayer();
    }

    private void Spawn()
    {
        // While at the cap, neither the spawn timer nor the boss check advances.
        if(spawnedEnemies.Count >= maxEnemies)
        {
            return;
        }

        timeSinceLastSpawn += Time.deltaTime;

        if(timeSinceLastSpawn > spawnRate)
        {
            GameObject clone = Instantiate(enemy);
            float spawnY = Random.Range(spawnRangeY.x , spawnRangeY.y);
            clone.transform.position = new Vector2(8, spawnY);
            clone.SetActive(true);
            spawnedEnemies.Add(clone);
            // Subtracting keeps the overshoot: with spawnRate 5 and 5.2 seconds accumulated, 0.2
            // carries into the next interval.
            timeSinceLastSpawn -= spawnRate;
        }

        if(!bossSpawned)
        {
            if(startTime > bossSpawnTimer)
            {
                // Spawn Boss
                bossInstance = Instantiate(bossPrefab);
                bossInstance.GetComponent<MonsterController>().bossHealth = bossHealth;
                // The boss joins the list, so it also counts toward maxEnemies.
                spawnedEnemies.Add(bossInstance);
                bossSpawned = true;

                bossHealth.gameObject.SetActive(true);
            }
        }
    }
}
