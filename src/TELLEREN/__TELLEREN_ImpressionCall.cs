/*
 * Keeps one persistent instance that runs queue 0 of its sibling action-queue caller on every
 * interstitial impression.
 */
using AdvertisingPack;
using UnityEngine;

namespace TELLEREN
{
    [RequireComponent(typeof(TELLEREN_ActionQueueCaller))]

    public class TELLEREN_ImpressionCall : MonoBehaviour
    {
        private static TELLEREN_ImpressionCall _instance = null;

        private void Awake()
        {
            // A second copy destroys its whole GameObject, so only one impression handler stays
            // subscribed.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            
            _instance = this;
            DontDestroyOnLoad(gameObject);
            var telleren = GetComponent<TELLEREN_ActionQueueCaller>();

            AdManager.Interstitial.OnImpression += () => telleren.ExecuteActionQueue(0);
        }
    }
}
