/*
 * A shop row for an ability that is bought once. OnValidate stores the inspector ability's full
 * type name. Awake replaces ability with the first player ability of that type and leaves the
 * field as it was when none matches. AbilitiesShop reads ability and bought, and saves bought.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyableAbility : MonoBehaviour
{
    public string abilityTypeName;
    public Ability ability;
    public GameObject buyButton;
    public Text priceText;
    public int price;

    public bool bought;

    void OnValidate()
    {
        if (ability != null)
        {
            abilityTypeName = ability.GetType().FullName;
        }
    }

    public void Awake()
    {
        foreach (Ability ability in Player.Instance.abilities)
        {
            string name = ability.GetType().FullName;
            if (string.Equals(name, abilityTypeName))
            {
                this.ability = ability;
                break;
            }
        }
    }
}
