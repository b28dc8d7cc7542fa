/*
 * Drives the upgrade shop. Buttons call the player's BuyUpgrade with a price, and every frame the
 * labels are redrawn from the player's current stats, so purchases show without an explicit
 * refresh. Prices for squirrels, attack speed and damage grow with the square of the current
 * level.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopController : MonoBehaviour
{
    public PlayerController player;
    public Text moneyText;

    public Text maxHpValue;
    public Text maxHpPrice;

    public Text squirrelsValue;
    public Text squirrelsPrice;

    public Text atkSpeedValue;
    public Text atkSpeedPrice;

    public Text damageValue;
    public Text damagePrice;

    public Text spellValue;
    public Text spellPrice;

    public Button btn0;
    public Button btn1;
    public Button btn2;
    public Button btn3;
    public Button btn4;

    public Button clearData;

    // Start is called before the first frame update
    void Start()
    {
        moneyText.text = player.money.ToString();

        btn0.onClick.AddListener(Buy0);
        btn1.onClick.AddListener(Buy1);
        btn2.onClick.AddListener(Buy2);
        btn3.onClick.AddListener(Buy3);
        btn4.onClick.AddListener(Buy4);

        clearData.onClick.AddListener(ClearData);
    }

    // Update is called once per frame
    void Update()
    {
        moneyText.text = player.money.ToString();
        updateUI();
    }

    public void updateUI()
    {
        maxHpPrice.text = floatToIntText(5);
        maxHpValue.text = floatToIntText(player.maxHp);

        // The price shown is for the next level, computed from the current one.
        squirrelsPrice.text = calculatePriceFromLevel(player.squirrelArmySize).ToString();
        squirrelsValue.text = floatToIntText(player.squirrelArmySize);

        atkSpeedPrice.text = calculatePriceFromLevel(player.atkSpeedLevel).ToString();
        atkSpeedValue.text = floatToIntText(player.atkSpeedLevel);

        damagePrice.text = calculatePriceFromLevel(player.dmgLevel).ToString();
        damageValue.text = floatToIntText(player.dmgLevel);

        spellPrice.text = 10000.ToString();
        spellValue.text = floatToIntText(player.abilityUnlocked);
    }

    private string floatToIntText(float f)
    {
        // Truncates toward zero, so 12.7 shows as 12.
        return ((int)f).ToString();
    }

    private int calculatePriceFromLevel(int level)
    {
        // Quadratic cost: level 1 costs 10, and level 3 costs 90.
        return 10 * level * level;
    }

    public void Buy0()
    {
            // With two squirrels, the next one costs 40. BuyUpgrade refuses at five squirrels
            // regardless of price.
            player.BuyUpgrade(0, calculatePriceFromLevel(player.squirrelArmySize));
    }
    public void Buy1()
    {
            // Max HP has a flat price of 5, matching the label set in updateUI.
            player.BuyUpgrade(1, 5);
    }
    public void Buy2()
    {
        player.BuyUpgrade(2, calculatePriceFromLevel(player.atkSpeedLevel));
    }
    public void Buy3()
    {
        player.BuyUpgrade(3, calculatePriceFromLevel(player.dmgLevel));
    }
    public void Buy4()
    {
            // BuyUpgrade rejects this once the ability is unlocked.
            player.BuyUpgrade(4, 10000);
    }

    public void ClearData()
    {
        player.ClearData();
    }
}
