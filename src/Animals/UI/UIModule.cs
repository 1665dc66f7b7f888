/*
 * Base for UI modules: subclasses supply Initialize, Show opens the module only while availableNow
 * is true, and Hide always closes it.
 */
using UnityEngine;

namespace Animals.UI {
    public abstract class UIModule : MonoBehaviour {
        public abstract void Initialize();

        public bool availableNow = true;

        public void Show() {
            if (availableNow) {
                gameObject.SetActive(true);
            }
        }

        public void Hide() {
            gameObject.SetActive(false);
        }
    }
}
