/*
 * Drives the boss-raid overlay from raid and player events. Initialize must run once after those
 * objects exist: it subscribes to the status event of each BossRaid found at that moment and to
 * the player's raid-request event. A status change either opens an invite panel, starts a
 * countdown display that updates every frame, or shows or hides the boss health bar. Both
 * coroutines read the shared BossRaid.Instance rather than the raid passed to the handler.
 */
using System.Collections;
using Animals;
using Animals.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Animals.UI.Modules {
    public class BossRaidUIModule : UIModule {
        public RequestRaidUIPanel requestPanel;
        public RequestRaidUIPanel invitePanel;
        public Text countdownText;
        public StatBar bossHealthBar;


        public override void Initialize() {
            // Only raids already in the scene when this runs get the handler; raids created later
            // are not subscribed.
            var bosses = FindObjectsOfType<BossRaid>();
            foreach (var boss in bosses) {
                boss.StatusChanged += OnStatusChanged;
            }

            Player.Instance.RaidRequested += OnRaidRequested;
        }

        void OnRaidRequested() {
            Show();
            invitePanel.Show();
        }

        void OnStatusChanged(BossRaid raid) {
            switch (raid.Status) {
                case BossRaid.RaidStatus.RequestSended:
                    // The first participant picks the panel: the local Player gets the invite
                    // panel, any other non-null entry gets the request panel, and an empty list
                    // opens neither.
                    if (raid.participantsList.Count > 0) {
                        var user = raid.participantsList[0];
                        if (raid.participantsList[0] is Player) {
                            invitePanel.Show();
                        }
                        else if (user != null) {
                            requestPanel.Show();
                        }
                    }

                    break;
                case BossRaid.RaidStatus.Countdown:
                    StartCoroutine(CountDownCoroutine());
                    break;
                case BossRaid.RaidStatus.Fight:
                    bossHealthBar.gameObject.SetActive(true);
                    StartCoroutine(BossHealth());
                    break;
                case BossRaid.RaidStatus.Ended:
                    bossHealthBar.gameObject.SetActive(false);
                    
                    break;
            }
        }

        System.Collections.IEnumerator CountDownCoroutine() {
            countdownText.gameObject.SetActive(true);
            while (BossRaid.Instance.countdown > 0) {
                countdownText.text = BossRaid.Instance.countdown + "s";
                yield return null;
            }

            countdownText.text = "Start!";
            yield return new WaitForSeconds(1);
            countdownText.gameObject.SetActive(false);
        }

        IEnumerator BossHealth() {
            var bossHealth = BossRaid.Instance.boss.GetAbility<Health>();
            while (BossRaid.Instance.Status == BossRaid.RaidStatus.Fight) {
                // Fill is the health fraction, e.g. 300 of 1200 gives 0.25; the loop stops once
                // status leaves Fight, and the Ended case then hides the bar.
                bossHealthBar.fillAmount = bossHealth.Value / bossHealth.maxValue;
                yield return null;
            }
        }
    }
}
