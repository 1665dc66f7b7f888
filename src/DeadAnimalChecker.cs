/*
 * Subscribes in Awake to the shop item's initialize event, then copies the player's selected
 * customization onto the item's mannequin when one exists; any missing reference just skips the
 * copy.
 */
using UnityEngine;

public class DeadAnimalChecker : MonoBehaviour {
    public CustomizeMaterialAbility playerCustomize;
    public ShopItem deadAnimalItem; 

    void Awake() {
        if (deadAnimalItem != null) {
            deadAnimalItem.InitializeEvent += SetSkin;
        }
    }

    private void SetSkin(bool hasMannequin) {
        if (playerCustomize != null) {
            if (hasMannequin && deadAnimalItem.mannequin != null && deadAnimalItem.mannequin.mainCustomize != null) {
                deadAnimalItem.mannequin.mainCustomize.SetCustom(playerCustomize.selected);
            }
        }
    }
}
