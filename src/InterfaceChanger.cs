/*
 * Picks one interface layout at startup and switches scene objects to match it. The first instance
 * becomes the shared Instance, and any later one destroys its whole GameObject. An Any setting
 * becomes Classic before Init walks every InterfaceElements entry. Init activates the entries
 * whose interfaceName equals the chosen type and deactivates the rest, so several entries with the
 * same type are all activated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Animals;
using Animals.UI;

public class InterfaceChanger : MonoBehaviour {
    public static InterfaceChanger Instance { get; private set; }

    public InterfaceTypes interfaceType;

    public InterfaceElements[] interfaces;

    void Awake() {
        if (Instance == null) {
            Instance = this;
            if (interfaceType == InterfaceTypes.Any) {
                interfaceType = InterfaceTypes.Classic;
            }

            Init();
        }
        else {
            Destroy(gameObject);
        }
    }

    void Init() {
        for (int i = 0; i < interfaces.Length; i++)
            if (interfaces[i].interfaceName == interfaceType) {
                interfaces[i].SetElementsActive(true);
            }
            else {
                interfaces[i].SetElementsActive(false);
            }
    }
}

[System.Serializable]
public class InterfaceElements {
    public InterfaceTypes interfaceName;

    [Header("Game objects:")] public List<GameObject> GameElements;

    public List<GameObject> StartGameObjects;

    public List<BarAbility> abilities;

    /// <summary>
    /// GameElements are switched off in both cases; only StartGameObjects follow isActive, and null
    /// entries are skipped. On activation, each ability that has both references set is pointed at
    /// its bar.
    /// </summary>
    public void SetElementsActive(bool isActive) {
        foreach (GameObject element in GameElements) {
            if (element) {
                element.SetActive(false);
            }
        }

        foreach (GameObject element in StartGameObjects) {
            if (element) {
                element.SetActive(isActive);
            }
        }

        if (isActive && abilities.Count > 0) {
            foreach (BarAbility item in abilities) {
                if (item.bar != null && item.ability != null)
                    item.ability.statBar = item.bar;
            }
        }
    }
}
