/*
 * Panel that opens on Show, and on an answer passes the choice to Player.ReplyRequest and then
 * hides itself.
 */
using Service;
using UnityEngine;

namespace Animals.UI.Modules {
    public class RequestRaidUIPanel : MonoBehaviour {
        public void Show() {
            gameObject.SetActive(true);
        }

        public void Reply(bool reply) {
            Player.Instance.ReplyRequest(reply);
            Hide();
        }

        public void Hide() {
            gameObject.SetActive(false);
        }
    }
}
