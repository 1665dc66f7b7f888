/*
 * Lets the player raise ability levels for the skin that is currently selected, and keeps those
 * levels in PlayerPrefs. Initialize collects the UpgradableAbility rows under this object and can
 * take names and prices from a balance sheet. It hooks each row's UpgradeEvent to Upgrade with the
 * row's index, reads the current skin from SkinsShop and loads the saved levels. Upgrade charges
 * through GameManager.Buy, raises the level and saves it. UpdateScreen runs every frame and
 * redraws the bars, prices and buy buttons. Base upgrades are stored relative to skin.minValue, so
 * a stored level is an offset from the skin's starting level.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameLogic;

public class AbilitiesShop : ShopPanel
{
    /// <summary>
    /// Initialize forces this to false when GameManager.balanceSheetId is null or empty, and then
    /// the inspector prices are used.
    /// </summary>
    [Header("Подгружать значения из облака (лист по имени gameObject'а")]
    [Prefix("Подгружать значения из облака", "Подгружается лист с именем gameObject", PrefixAttribute.PrefixType.Show)]
    public bool useCloudData = false;

    BuyableAbility[] buyableAbilities;
    UpgradableAbility[] upgradableAbilities;

    /// <summary>
    /// skin and selectedSkin are copied from SkinsShop in Initialize and OnOpen; every PlayerPrefs
    /// key and every level cap is computed from them.
    /// </summary>
    Skin skin;
    int selectedSkin;

    public override void OnOpen()
    {
        // Before Initialize the ability arrays are still null, so opening the panel early does
        // nothing.
        if (!initialized) return;


        var shopsCtrl = SkinsShop.Instance;
        if (shopsCtrl == null)
        {
            Debug.LogError("Магазин скинов не инициализировался!", this);
            return;
        }
        // Re-reading the skin on each open means a skin switch loads that skin's own saved levels.
        selectedSkin = shopsCtrl.selectedSkin;
        skin = shopsCtrl.skins[selectedSkin];

        LoadPlayerPrefs();
        UpdateScreen();
    }

    public override void Initialize()
    {
        if (!initialized)
        {
            initialized = true;

            upgradableAbilities = GetComponentsInChildren<UpgradableAbility>(true);

            if (GameManager.balanceSheetId == null || GameManager.balanceSheetId.Equals(string.Empty))
            {
                useCloudData = false;
            }

            UpgradableCloudData[] cloudDatas = null;
            if (useCloudData)
            {
                // The sheet read is the one whose name matches this gameObject's name.
                cloudDatas = GoogleSheetsDownloader.ReadSheet<UpgradableCloudData>(GameManager.balanceSheetId, name);
            }
            
            // Cloud rows are matched by position: row i feeds the i-th UpgradableAbility in
            // hierarchy order. Abilities past the end of the sheet keep their inspector prices and
            // log an error.
            for (int i = 0; i < upgradableAbilities.Length; i++)
            {
                if (cloudDatas != null)
                {
                    if (cloudDatas.Length > i)
                    {
                        upgradableAbilities[i].nameText.text = cloudDatas[i].name;
                        upgradableAbilities[i].levelsPrices = cloudDatas[i].Prices();
                    }
                    else
                    {
                        Debug.LogError("Не хватает цен в облаке! Магазин " + gameObject.name + " абилка " + upgradableAbilities[i].abilityTypeName, upgradableAbilities[i]); 
                    }
                }

                upgradableAbilities[i].UpgradeEvent += Upgrade;
                // This index comes back through UpgradeEvent into Upgrade, where it picks the row.
                upgradableAbilities[i].index = i;
                upgradableAbilities[i].Awake();
            }
            buyableAbilities = GetComponentsInChildren<BuyableAbility>(true);

            SkinsShop skinsShop = SkinsShop.Instance;
            if (skinsShop == null)
            {
                // When SkinsShop.Instance is still null, ShopController's skinsShop reference is
                // used instead.
                skinsShop = ShopController.Instance.skinsShop;
            }
            selectedSkin = skinsShop.selectedSkin;
            skin = skinsShop.skins[selectedSkin];

            LoadPlayerPrefs();

            // This repeats the level load from LoadPlayerPrefs and adds two steps: rows whose
            // ability is still null get Awake called again, and stat abilities with a positive
            // Value are refilled to their maximum.
            foreach (UpgradableAbility upgradableAbility in upgradableAbilities)
            {
                // A failing row, for example one where AbilityName throws because the row found no
                // ability, is logged, and the loop goes on to the next row.
                try
                {
                    if (upgradableAbility.ability == null)
                    {
                        upgradableAbility.Awake();
                    }
                    // Example: with a base upgrade, skin.minValue 2 and a stored level of 3, the
                    // ability is set to level 5.
                    int plus = upgradableAbility.baseUpgrade ? skin.minValue : 0;
                    int level = PlayerPrefs.GetInt(AbilityName(upgradableAbility, selectedSkin) + "_level");
                    upgradableAbility.ability.level = level + plus;
                    upgradableAbility.ability.UpdateLevel();
                    if (upgradableAbility.ability is StatAbility)
                    {
                        var stat = upgradableAbility.ability as StatAbility;
                        if (stat.Value > 0)
                            stat.UpdateToMaxValue();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }

    /// <summary>
    /// The key has the form "Ability_&lt;full type name&gt;_skin&lt;n&gt;", so the same ability
    /// keeps separate progress for each skin. It throws when the row has no matching ability on the
    /// player.
    /// </summary>
    string AbilityName(UpgradableAbility upgradable, int skin)
    {
        if (upgradable.ability == null)
        {
            throw new Exception("В магазине " + base.name + " лишняя абилка " + upgradable.abilityTypeName + "!");
        }
        string name = "Ability_" + upgradable.ability.GetType().FullName + "_skin" + skin;
        return name;
    }

    string AbilityName(BuyableAbility buyable, int skin)
    {
        if (buyable.ability == null)
        {
            throw new Exception("В магазине " + base.name + " лишняя абилка " + buyable.abilityTypeName + "!");
        }

        string name = "Ability_" + buyable.ability.GetType().FullName + "_skin" + skin;
        return name;
    }

    /// <summary>
    /// A missing key reads as 0, so an unsaved ability starts at level plus. Each buyable that is
    /// not bought gets this shop added as a deactivator on its ability.
    /// </summary>
    void LoadPlayerPrefs()
    {
        foreach (UpgradableAbility upgradableAbility in upgradableAbilities)
        {
            try
            {
                int plus = upgradableAbility.baseUpgrade ? skin.minValue : 0;
                int level = PlayerPrefs.GetInt(AbilityName(upgradableAbility, selectedSkin) + "_level");
                upgradableAbility.ability.level = level + plus;
                upgradableAbility.ability.UpdateLevel();

            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        foreach (BuyableAbility buyableAbility in buyableAbilities)
        {
            try
            {
                buyableAbility.bought = PlayerPrefs.GetInt(AbilityName(buyableAbility, selectedSkin) + "_bought") != 0;
                if (!buyableAbility.bought)
                {
                    buyableAbility.ability.AddDeactivator(this);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    void SavePlayerPrefs()
    {
        foreach (UpgradableAbility upgradableAbility in upgradableAbilities)
        {
            // Writes every ability for the current skin; a row with no ability on the player (logged
            // on load) is skipped, so the rows after it are still saved.
            if (upgradableAbility.ability == null)
                continue;
            int plus = upgradableAbility.baseUpgrade ? skin.minValue : 0;
            // Saving subtracts plus, which reverses the load: level 5 with minValue 2 is stored as
            // 3.
            PlayerPrefs.SetInt(AbilityName(upgradableAbility, selectedSkin) + "_level", (upgradableAbility.ability.level - plus));
        }
        foreach (BuyableAbility buyableAbility in buyableAbilities)
        {
            if (buyableAbility.ability == null)
                continue;
            PlayerPrefs.SetInt(AbilityName(buyableAbility, selectedSkin) + "_bought", buyableAbility.bought ? 1 : 0);
        }
    }

    /// <summary>
    /// Nothing happens unless the current skin is bought. The cap is skin.maxValue for base
    /// upgrades and the number of prices otherwise, and the price charged is levelsPrices at the
    /// current level.
    /// </summary>
    public void Upgrade(int index)
    {
        if (skin.bought)
        {
            var upgradable = upgradableAbilities[index];
            Ability a = upgradable.ability;
            if (a.level < (upgradable.baseUpgrade ? skin.maxValue : upgradable.levelsPrices.Length))
            {
                // The level rises only when GameManager.Buy returns true.
                if (GameManager.Instance.Buy(upgradable.levelsPrices[a.level]))
                {
                    a.level++;
                    a.UpdateLevel();
                    if (a is StatAbility)
                        (a as StatAbility).UpdateToMaxValue();
                    // Skin and row are passed 1-based, together with the progress fraction: level
                    // 3 of a cap of 5 sends 0.6.
                    CallBuyEvent(selectedSkin + 1, index + 1, ((float)a.level / (upgradable.baseUpgrade ? skin.maxValue : upgradable.levelsPrices.Length)));
                    SavePlayerPrefs();
                }
            }
            // The screen is redrawn even when the purchase fails or the cap is already reached.
            UpdateScreen();
        }
    }

    void Update()
    {
        if (initialized)
            UpdateScreen();
    }

    void UpdateScreen()
    {
        foreach (UpgradableAbility upgradable in upgradableAbilities)
        {
            Ability ability = upgradable.ability;
            // In multiplayer, in a scene whose name contains "game", the SleepAbility and
            // GetAllysAbility rows are hidden and skipped.
            if (SceneManager.GetActiveScene().name.Contains("game") && GameManager.Instance.IsMultiplayer)
            {
                if ((ability.GetType() == typeof(SleepAbility) || ability.GetType() == typeof(GetAllysAbility)))
                {
                    upgradable.gameObject.SetActive(false);
                    continue;
                }
            }

            upgradable.bar.Fill = ability.level;
            upgradable.bar.MaxValue = upgradable.baseUpgrade ? skin.maxValue : upgradable.levelsPrices.Length;


            // At the cap, the buy button and price are hidden. Below it, the price shown is the
            // one for the next level, levelsPrices[level].
            if (ability.level >= (upgradable.baseUpgrade ? skin.maxValue : upgradable.levelsPrices.Length))
            {
                upgradable.buyButton.SetActive(false);
                upgradable.priceText.gameObject.SetActive(false);
            }
            else
            {
                upgradable.buyButton.SetActive(true);
                upgradable.priceText.gameObject.SetActive(true);
                upgradable.priceText.text = upgradable.levelsPrices[ability.level].ToString();
            }
        }
    }

    /// <summary>
    /// Select only decides whether to reload. OnOpen takes the skin from SkinsShop, not from index.
    /// </summary>
    public override void Select(int index)
    {
        if (index != selectedSkin)
        {
            OnOpen();
        }
    }
}
