/*
 * Sends one-based item numbers with type 1 and a per-item purchase count as the level.
 */
using TELLEREN;
using UnityEngine;

namespace TELLEREN.Examples
{
    public class FKUexampleUpgradeShop : MonoBehaviour
    {
        public TELLEREN_BuyEvtsCaller upgradeEvt;

        private int[] current = new int[10];
        
        public void BuyUpgrade(int item)
        {
            // The first purchase of item 0 sends item 1 at level 1. item must be 0 to 9, and the
            // counts reset with each new component.
            upgradeEvt.CallWithParams(item + 1, 1, ++current[item]);
        }
    }
}
