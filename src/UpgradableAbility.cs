/*
 * One upgrade row in the shop. Awake binds it to the player's ability with the matching full type
 * name and sizes the bar to the number of level prices. Upgrade only raises UpgradeEvent with this
 * row's index, so listeners handle the purchase. The icon is looked up lazily at the child path
 * "Icon/Image".
 */
using System;
using GameCore;
using UnityEngine;
using UnityEngine.UI;

public class UpgradableAbility : MonoBehaviour
{
    public string abilityTypeName;
    public Ability ability;
    public GameObject buyButton;
    public int[] levelsPrices;
    public Bar bar;
    public Text priceText;
    public Text nameText;

    [HideInInspector]
    public int index;
    [SerializeField]
    Image icon;

    public System.Action<int> UpgradeEvent;

    [Prefix("Учитывать бонус скина", null, PrefixAttribute.PrefixType.Show)]
    public bool baseUpgrade;
    
    public Image Icon {
        get {
            if (icon == null)
            {
                Transform image = transform.Find("Icon/Image");
                if (image)
                    icon = image.GetComponent<Image>();
            }
            return icon;
        }
    }

    /// <summary>
    /// Stores the full type name so Awake can rebind to the player's own instance.
    /// </summary>
    void OnValidate() {
        if(ability!= null)
            abilityTypeName = ability.GetType().FullName;
    }
    
	public void Awake () {
        // Null abilities are skipped and the first match wins. Without a match, the inspector
        // value stays.
        foreach (var a in Player.Instance.abilities) {            
            if(a == null)
                continue;
            string t = a.GetType().FullName;
            if (string.Equals(t, this.abilityTypeName)){
                this.ability = a;
                break;
            }
        }
        // One bar step per price, so 3 prices give a total of 3.
        bar.total = levelsPrices.Length;
        bar.Initialize();
    }

    public void Upgrade () {
        if (UpgradeEvent!=null) {
            UpgradeEvent(index);
        }
    }
}
