/*
 * One preview slot of AgesShop: SetAge looks up its mannequin's AgeAbility once, shows the given
 * age by its position in that ability's ages list, and writes the age's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgesShopItem : ShopItem
{
    public Text ageName;
    public Text descriptionText;
    public AgeAbility ageAbility;
    public AgesShop shop;

    public void SetAge(AgesShop.AgeItem ageItem)
    {
        if (ageAbility == null)
        {
            ageAbility = mannequin.GetAbility<AgeAbility>();
        }
        ageAbility.SetCustom(ageAbility.ages.IndexOf(ageItem.age));
        {
            ageName.text = ageItem.age.name;
        }
    }
}
