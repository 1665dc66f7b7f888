/*
 * Runs a tabbed shop screen. Initialize claims the single static instance, drops hidden tabs, and
 * initializes the skins shop, each panel and each Tab button. It also subscribes the other panels
 * to skin changes, then initializes the ages shop and every ShopItem below this object. SelectTab
 * closes the open panel, resets all tab sprites, opens the chosen panel and stores its index.
 * OnEnable opens the first visible tab that has a panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class ShopController : MonoBehaviour
{
    /// <summary>
    /// Found lazily with FindObjectOfType until Initialize assigns it directly.
    /// </summary>
    private static ShopController instance;
    public static ShopController Instance{
        get{
            if (instance == null)
                instance = FindObjectOfType<ShopController>();
            return instance;
        }
    }

    public SkinsShop skinsShop;
    public AgesShop agesShop;

    /// <summary>
    /// Pairs a panel with its button image. The name field only mirrors the button's name, which
    /// OnValidate copies into it.
    /// </summary>
    [Serializable]
    public class ShopTab{
        [HideInInspector]
        public string name;

        public ShopPanel panel;
        public Image button;

        public bool show = true;
        public void SetActive(bool active){
            if(button != null)
                button.gameObject.SetActive(active);
            if(panel != null)
                panel.gameObject.SetActive(active);
        }
    }

    public List<ShopTab> tabs;


    /// <summary>
    /// Holds the previous tab while SelectTab runs, because it is passed to the buy screen before
    /// it is updated.
    /// </summary>
    [HideInInspector]
    public int selectedTab;

    public Sprite activeTabSprite;
    public Sprite inactiveTabSprite;

    [System.NonSerialized]
    bool initialized;
	

    public BuyTabScreen buyTabScreen;
    public GameObject ShopOverlay;

    

    public void Initialize(){
        if(!initialized){
            // Returns without setting initialized, so a duplicate controller repeats this check on
            // every call.
            if(instance!= null && instance!= this){
                Debug.LogError("Больше одного магазина, ахтунг!");
                return;
            }
            instance = this;
            // Runs before the loop so each Tab.index matches the position in the filtered list
            // that SelectTab uses.
            tabs.RemoveAll((ShopTab o) => o.show == false);
            // Initialized first so that its saved selectedSkin is loaded before Tab.Initialize
            // reads it.
            if(skinsShop != null)
                skinsShop.Initialize();
            for (int i = 0; i < tabs.Count; i++)
            {   
                if(tabs[i].show){
                    if(tabs[i].panel != null){
                        tabs[i].panel.Initialize();
                    }
                    Tab tab = tabs[i].button.GetComponent<Tab>();
                    if (tab != null) {
                        tab.index = i;
                        tab.Initialize();
                    }
                }
                // The skins shop is left out so it is not subscribed to its own event.
                if(skinsShop != null && tabs[i].panel != null && tabs[i].panel != skinsShop)
                    skinsShop.ChangeSkinEvent += tabs[i].panel.Select;
            }
            initialized = true;

            if(agesShop != null){
                 if(agesShop.ageShopItems[0] != null)
                    agesShop.ageShopItems[0].mannequin = skinsShop.templateSkin.mannequin;
                agesShop.Initialize();
                agesShop.OnOpen();
            }

            // Passing true includes inactive children.
            var shopItems = GetComponentsInChildren<ShopItem>(true);
            foreach (var item in shopItems)
            {
                item.Initialize();
            }

            // Runs last so the selected skin is applied to the items that were just initialized.
            if(skinsShop != null)
                skinsShop.OnOpen();
        }
    }

    /// <summary>
    /// In the editor, makes the hierarchy order of the buttons follow the list order, and hides
    /// each tab whose show flag is off.
    /// </summary>
    public void OnValidate() {
        if (tabs != null) {
            for (int i = 0; i < tabs.Count; i++)
            {
                ShopTab t = tabs[i];
                if (t.button != null) {
                    t.name = t.button.name;
                    t.button.transform.SetSiblingIndex(i);
                }
                t.SetActive(t.show);
            }
        }
    }

    private void OnEnable()
    {
        SelectTab(tabs.FindIndex(o=> o.show && o.panel!=null));
        if(ShopOverlay){
            // The overlay is shown only when the active scene's name is exactly "game" or "Game".
            ShopOverlay.SetActive(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.CompareTo("game")==0||UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.CompareTo("Game")==0);
        }

    }

    public void SelectTab(int index){

        if(!tabs[index].show)
            return;

        Tab bt = tabs[index].button.GetComponentInChildren<Tab>();
        // A paid, unbought tab opens the buy screen, but the tab is still switched below.
        if(bt != null && bt.paid && !bt.bought){
            buyTabScreen.Show(bt, selectedTab);
        }

        foreach (var t in tabs) {
            if (t.panel != null) {
                // OnClose is called only on panels that were active.
                if(t.panel.gameObject.activeSelf){
                    t.panel.OnClose();
                }
                t.panel.gameObject.SetActive(false);
            }

            if (t.panel != null) {
                t.button.sprite = inactiveTabSprite;
            }
        }
        
        if (tabs[index].panel != null) {
            tabs[index].panel.gameObject.SetActive(true);
            tabs[index].panel.OnOpen();
        }
        

        if (tabs[index].panel != null) {
            tabs[index].button.sprite = activeTabSprite;
        }
        
        selectedTab = index;
    }
}
