/*
 * Turns a zero-based button index into a one-based item number, e.g. 0 becomes 1.
 */
using TELLEREN;
using UnityEngine;

namespace TELLEREN.Examples
{
    public class FKUexampleShop : MonoBehaviour
    {
        public TELLEREN_BuyEvtsCaller buyEvt;

        public int itemType;

        public void BuyItem(int num)
        {
            buyEvt.CallWithParams(num + 1, itemType);
        }
    }
}
