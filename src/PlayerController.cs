/*
 * Holds the player's persistent stats, loading them from PlayerPrefs at Start and writing them
 * back on purchases and level exits. The level reads these values to arm its turrets, monsters
 * call TakeDamage, and the shop calls BuyUpgrade, which deducts the price and saves.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    // Shop Stuff:
    public float maxHp = 10;
    public float currentHp = 10;
    public int squirrelArmySize = 1;
    public int atkSpeedLevel = 1;
    public int dmgLevel = 1;

    public int money = 0;

    public int abilityUnlocked = 0;

    public LevelController currentLevel;

    // Start is called before the first frame update
    void Start()
    {
        currentHp = maxHp;
        LoadPlayer();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// currentHp isn't stored, because each level refills it from maxHp.
    /// </summary>
    public void SavePlayer()
    {
        PlayerPrefs.SetInt("Money", money);
        PlayerPrefs.SetInt("Squirrels", squirrelArmySize);
        PlayerPrefs.SetInt("AttackSpeed", atkSpeedLevel);
        PlayerPrefs.SetInt("DamageLevel", dmgLevel);
        PlayerPrefs.SetInt("Ability", abilityUnlocked);

        PlayerPrefs.SetFloat("MaxHp", maxHp);

        PlayerPrefs.Save();
    }

    public void LoadPlayer()
    {
        money = PlayerPrefs.GetInt("Money", 1);
        squirrelArmySize = PlayerPrefs.GetInt("Squirrels", 1);
        atkSpeedLevel = PlayerPrefs.GetInt("AttackSpeed", 1);
        dmgLevel = PlayerPrefs.GetInt("DamageLevel", 1);
        abilityUnlocked = PlayerPrefs.GetInt("Ability", 0);

        maxHp = PlayerPrefs.GetFloat("MaxHp", 10);
    }

    public void AddMoneyAndSave(int money)
    {
        // Fail safe for adding negative money
        if(this.money + money >= 0)
        {
            this.money += money;
            Debug.Log("Money before saving: " + money);
            PlayerPrefs.SetInt("Money", this.money);
            PlayerPrefs.Save();
        }
    }

    public void TakeDamage(float damage)
    {
        // Clamping at zero keeps the health display from going negative before the defeat check.
        currentHp = Mathf.Max(currentHp - damage, 0.0f);

        Debug.Log("HP: " + currentHp);

        // On defeat, health refills and the level exits, saving the money earned so far.
        if(currentHp < 0.1f)
        {
            currentHp = maxHp;
            currentLevel.ExitLevel();
        }
    }

    public void BuyUpgrade(int type, int price)
    {
        // A rejected purchase returns before saving, and so do the limit checks below.
        if(price > money)
        {
            return;
        }


        // Type codes: 0 is a squirrel, 1 is max HP plus 5, 2 is attack speed, 3 is damage, and 4
        // is the ability. Any other value changes nothing but still saves.
        if(type == 0)
        {
            // Can't have more than 5 Squirrels
            if(squirrelArmySize == 5)
            {
                return;
            }

            squirrelArmySize += 1;
            money -= price;
        }
        if(type == 1)
        {
            maxHp += 5;
            money -= price;
        }
        if(type == 2)
        {
            atkSpeedLevel += 1;
            money -= price;
        }
        if(type == 3)
        {
            dmgLevel += 1;
            money -= price;
        }
        if(type == 4)
        {
            // You Can Only Buy Ability Once
            if(abilityUnlocked == 1)
            {
                return;
            }

            money -= price;
            abilityUnlocked = 1;
        }

        SavePlayer();
    }

    public void ClearData()
    {
        // Wipes every saved key, then resets the fields to the same defaults as their
        // initializers.
        PlayerPrefs.DeleteAll();

        maxHp = 10;
        currentHp = 10;
        money = 0;
        squirrelArmySize = 1;
        atkSpeedLevel = 1;
        dmgLevel = 1;
        abilityUnlocked = 0;
    }
}
