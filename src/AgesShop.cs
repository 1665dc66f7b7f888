/*
 * Sells ages for one age ability in a loop: each age is bought once, and after that moving to it
 * only grows the ability. Initialize finds the player's ability whose type name equals
 * customizeName and drops ageItems whose age that ability lacks. It then loads the selected age
 * and bought flags and links each AgesShopItem preview mannequin to its matching customize
 * ability. UpgradeAge steps to the next age, wrapping to the first, buys it through BuyCustom if
 * needed, grows the ability and saves. OnOpen lays out the previews starting at the current age
 * and sets the buy and grow buttons for the next age.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLogic;

public class AgesShop : ShopPanel
{
    /// <summary>
    /// FindCustomize replaces this at runtime with the player's own instance. The inspector value
    /// only feeds customizeName through OnValidate.
    /// </summary>
    public AgeAbility ageAbility;
    public AgesShopItem[] ageShopItems;

    [HideInInspector]
    public string customizeName  ;

    public GameObject buttonBuy;
    public Text priceText;
    public GameObject buttonGrow;


    /// <summary>
    /// Indexes into this list are what get saved, so they refer to the list after FindCustomize has
    /// filtered it.
    /// </summary>
    public List<AgeItem> ageItems;

    [Serializable]
    public class AgeItem
    {
        public Age age;
        public int price;

        public bool bought = false;
        public string description;
        public bool use = true;
    }

    [HideInInspector]
    public int selectedAge = 0;




    private void OnValidate()
    {
        if (ageAbility != null)
        {
            customizeName = ageAbility.GetType().FullName;
        }
    }

    static AgesShop instance;
    /// <summary>
    /// The instance is found lazily with FindObjectOfType if it is requested before Initialize
    /// assigns it.
    /// </summary>
    public static AgesShop Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<AgesShop>();
            }
            return instance;
        }
    }

	public override void Initialize ()
    {
	    if (!initialized)
	    {
	        instance = this;
	        FindCustomize();
	        LoadPlayerPrefs();

	        for (int i = 0; i < ageShopItems.Length; i++)
	        {
	            ageShopItems[i].shop = this;
                ageShopItems[i].CheckMannequins();

                // Type.ToString gives the full type name, so the child whose type matches
                // customizeName becomes the mannequin's mainCustomize and is reset to custom 0.
                var cs = ageShopItems[i].GetComponentsInChildren<CustomizeAbillity>(true);
	            foreach (var c in cs)
	            {
	                if (c.GetType().ToString().Equals(customizeName))
	                {
	                    ageShopItems[i].mannequin.mainCustomize = c;
	                    c.SetCustom(0);
	                }
	            }
            }
            // This applies the saved selection to the player's ability.
            ageAbility.SetCustom(selectedAge);
            // A level-up's age is kept as the shop's choice too, so a restart keeps it.
            ageAbility.AgeChanged += age => { selectedAge = age.selected; SavePlayerPrefs(); };
	        initialized = true;
	    }
	}

    public void UpgradeAge() // buy and grow abill, or just set it.
    {
        // The next index wraps around: with 4 items and selectedAge 3, next becomes 0.
        int next = selectedAge;
        if (next >= ageItems.Count-1) next = -1;
        next++;
        // An age that is already bought grows the ability at no cost; otherwise it grows only
        // after a successful purchase. Saving and redrawing happen either way.
        if (ageItems[next].bought)
        {
            ageAbility.Grow();
            selectedAge = next;
        }
        else
        {
            if (BuyCustom(next))
            {
                ageItems[next].bought = true;
                ageAbility.Grow();
                selectedAge = next;
            }
        }
        SavePlayerPrefs();
        OnOpen();
    }

    /// <summary>
    /// Returns false when the age is already bought or when GameManager.Buy refuses.
    /// </summary>
    public virtual bool BuyCustom(int index)
    {
        AgeItem age = ageItems[index];
        if (!age.bought)
        {
            if (GameManager.Instance.Buy(age.price))
            {
                age.bought = true;
                return true;
            }
        }
        return false;
    }

    public override void OnOpen()
    {
        base.OnOpen();

        int index;
        // Preview i shows age (selectedAge + i) wrapped once: with 3 items and selectedAge 2, the
        // previews show ages 2, 0 and 1.
        for (int i = 0; i < ageShopItems.Length; i++)
        {
            index = selectedAge + i;
            if (index >= ageItems.Count) index -= ageItems.Count;
            ageShopItems[i].SetAge(ageItems[index]);
        }

        int next = selectedAge;
        if (next >= ageItems.Count - 1) next = -1;
        next++;

        // With the alternative UI, the buttons appear only when the current skin is bought, and
        // the first preview's label shows the next age's name.
        if (GameManager.Instance.isAlternativeUI)
        {
            bool skin = SkinsShop.Instance.skins[SkinsShop.Instance.selectedSkin].bought;
            if(skin)
            {
                buttonBuy.SetActive(!ageItems[next].bought);
                buttonGrow.SetActive(ageItems[next].bought);
                priceText.text = ageItems[next].price.ToString();
                ageShopItems[0].ageName.text = ageItems[next].age.name;
            }
            else
            {
                buttonBuy.SetActive(false);
                buttonGrow.SetActive(false);
            }
        }
        else
        {
            buttonBuy.SetActive(!ageItems[next].bought);
            buttonGrow.SetActive(ageItems[next].bought);
            priceText.text = ageItems[next].price.ToString();
        }
    }

    /// <summary>
    /// Item 0 is not stored, because LoadPlayerPrefs always marks it bought.
    /// </summary>
    void SavePlayerPrefs()
    {
        PlayerPrefs.SetInt("Customizable_" + ageAbility.GetType() + "_selected", selectedAge);

        for (int i = 1; i < ageItems.Count; i++)
        {
            PlayerPrefs.SetInt("Customizable_" + ageAbility.GetType() + "_" + i + "_bought", ageItems[i].bought ? 1 : 0);
        }
    }

    void LoadPlayerPrefs()
    {
        // A missing key reads as 0, which selects the first age.
        ageAbility.selected = PlayerPrefs.GetInt("Customizable_" + ageAbility.GetType() + "_selected");
        selectedAge = ageAbility.selected;

        ageItems[0].bought = true;
        for (int i = 1; i < ageItems.Count; i++)
        {
            ageItems[i].bought = PlayerPrefs.GetInt("Customizable_" + ageAbility.GetType() + "_" + i + "_bought") != 0;
        }
    }

    void FindCustomize()
    {
        foreach (Ability ability in Player.Instance.abilities)
        {
            string name = ability.GetType().FullName;
            if (string.Equals(name, customizeName))
            {
                ageAbility = ability as AgeAbility;
                break;
            }
        }
        // This runs before LoadPlayerPrefs, so saved indices refer to the filtered list.
        ageItems.RemoveAll((AgeItem age) =>
        {
            return !ageAbility.ages.Contains(age.age);
        });
    }

    public override void Select(int index)
    {
        
    }
}
