/*
 * SkinShopItem shows one Skin's price, name, description and bought state. SkinsShop clones a
 * template item for each Skin; it can replace the skin list from a cloud sheet and loads bought
 * flags and the selection from PlayerPrefs. Choosing a bought skin applies it to the
 * CustomizeAbillity matched by type name and to the same ability on other items' mannequins. It
 * then saves the prefs and raises ChangeSkinEvent. SelectSkin buys an unbought skin through
 * GameManager.Buy, while SetSkin only browses. In alternative UI mode the template stays as a
 * preview.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

using GameCore;

public class SkinShopItem : ShopItem
{
    public Text priceText;
    public Text stateText;
    public Text skinName;
    public Text descriptionText;

    public int index;

    [SerializeField]
    private Skin skin;
    public ShopPanel shop;

    /// <summary>
    /// Write-only: shows the state text when true and the price text when false.
    /// </summary>
    public bool Bought {
        set {
            priceText.gameObject.SetActive(!value);
            stateText.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// The setter clears the initialized flag and calls Initialize, so the texts refresh for the
    /// new skin.
    /// </summary>
    public Skin Skin {
        get {
            return skin;
        }
        set {
            skin = value;
            initialized = false;
            Initialize();
        }
    }

    void Awake()
    {
        Initialize();
    }

    public override void Initialize()
    {
        if (!initialized)
        {
            base.Initialize();
            if (skin != null) 
            {
                priceText.text = skin.price.ToString();
                // The first skin is always shown as bought.
                this.Bought = this.index == 0 || this.skin.bought;
                skinName.text = skin.name;
                descriptionText.text = skin.description;

            }
        }
    }

    /// <summary>
    /// Passes this item's index to its shop; for SkinsShop that ends in SelectSkin, which may buy
    /// the skin.
    /// </summary>
    public void Select(){
        this.shop.Select(index);
    }
}

/// <summary>
/// One row from the balance sheet; LoadCloudData maps bonusStats to minValue and maxStats to
/// maxValue.
/// </summary>
[System.Serializable]
public class SkinCloudData{
    public string name;
    public int bonusStats;
    public int maxStats;
    public int price;
    public string description;
}

[System.Serializable]
public class Skin {
    public string name;
    public int price;
    public bool bought;

    public string  description;

    public int minValue;
    public int maxValue;
}

public class SkinsShop : ShopPanel
{
    private static SkinsShop instance;
    public static SkinsShop Instance{
        get{
            if (instance == null)
                instance = FindObjectOfType<SkinsShop>();
            return instance;
        }
    }
    

    [Header("Подгружать значения из облака (лист по имени gameObject'а")]
    public bool useCloudData;

    /// <summary>
    /// Only a main shop assigns the static instance in Initialize; otherwise Instance relies on
    /// FindObjectOfType.
    /// </summary>
    public bool mainShop;
    [HideInInspector]
    public string customizeName;
    public CustomizeAbillity customize;

    public SkinShopItem templateSkin;

    /// <summary>
    /// Rebuilt in Initialize from every ShopItem under the root, leaving out the skin items.
    /// </summary>
    public List<ShopItem> otherItems;
    /// <summary>
    /// Cache filled on the first UpdateOtherItems call while it is empty.
    /// </summary>
    public List<CustomizeAbillity> otherCustomizeAbillities;
    
    public List<Skin> skins;

    public int selectedSkin;

    private SkinShopItem[] skinsItems;


    /// <summary>
    /// Raised with selectedSkin after SetSkin and SelectSkin. ShopController hooks panels' Select
    /// to it, and Tab hooks SkinChecking.
    /// </summary>
    public System.Action<int> ChangeSkinEvent;

    CustomizeAbillity templateCustomizeAbility;

    void OnValidate(){
        if (customize!=null) {
            customizeName = customize.GetType().FullName;
        }
    }

    /// <summary>
    /// Order matters. FindCustomize must run first, because LoadCloudData compares against
    /// customize.totalObjects and the PlayerPrefs keys use customize's type.
    /// </summary>
    public override void Initialize()
    {
        if (!initialized) {
            if(mainShop && instance != this){
                instance = this;
            }
            FindCustomize();

            LoadCloudData();
            
            LoadPlayerPrefs();

            Transform skinsParent = templateSkin.transform.parent;
            // Setting Skin runs the template's Initialize.
            templateSkin.Skin = skins[0];
            if (templateSkin.mannequin == null) {
                Debug.LogError("ShopItem: Mannequin.CreateMannequin for templateSkin");
                templateSkin.mannequin = Mannequin.CreateMannequin(templateSkin);
            }

            // The template's ability whose type matches customizeName becomes its mannequin's
            // mainCustomize and is reset to variant 0.
            var customs = templateSkin.GetComponentsInChildren<CustomizeAbillity>(true);
            foreach(var c in customs){
                if(c.GetType().ToString().Equals(customizeName)){
                    templateSkin.mannequin.mainCustomize = c;
                    c.SetCustom(0);
                }
            }

            templateCustomizeAbility = templateSkin.mannequin.mainCustomize;

            skinsItems = new SkinShopItem[skins.Count];

            // Each clone gets its index, its skin and its own mannequin, whose main ability shows
            // variant i.
            for (int i = 0; i < skins.Count; i++)
            {
                if(!GameManager.Instance.isAlternativeUI){
                    skinsItems[i] = Instantiate(templateSkin, skinsParent);
                }else{
                    skinsItems[i] = Instantiate(templateSkin);
                }
                skinsItems[i].transform.localScale = templateSkin.transform.localScale;
                skinsItems[i].index = i;
                skinsItems[i].Skin = skins[i];
                Mannequin.CreateMannequin(skinsItems[i]);
                skinsItems[i].mannequin.mainCustomize.SetCustom(i);
                skinsItems[i].Initialize();
            }

            // The alternative UI keeps the template as its preview, which SetTemplateCustomize
            // updates; otherwise the clones replace it.
            if (!GameManager.Instance.isAlternativeUI)
                Destroy(this.templateSkin.gameObject);
            // Re-applies the selection loaded from PlayerPrefs.
            SelectSkin(this.customize.selected);

            // Searches from the hierarchy root, inactive objects included, so items outside this
            // panel receive the skin as well.
            otherItems = new List<ShopItem>(base.transform.root.GetComponentsInChildren<ShopItem>(true));
            otherItems.RemoveAll((ShopItem o) => skinsItems.Contains(o));
            UpdateOtherItems(selectedSkin);

            initialized = true;
        }
    }

    /// <summary>
    /// Replaces the skins only when the sheet's row count equals customize.totalObjects. For
    /// example, 5 rows and 5 objects give 5 new skins, and LoadPlayerPrefs fills their bought flags
    /// afterwards. A mismatch is logged and the inspector list is kept; with no sheet id or no data
    /// nothing changes.
    /// </summary>
    void LoadCloudData(){
        SkinCloudData[] data = null;

        if(useCloudData){
            if(GameManager.balanceSheetId != null){
                data = GoogleDriveReader.ReadSheet<SkinCloudData>(GameManager.balanceSheetId, name);
            }
            
            if(data != null){
                if(data.Length == customize.totalObjects){
                    skins.Clear();
                    for(int i =0;i<data.Length;i++){
                        var skin = new Skin();
                        skin.name = data[i].name;
                        skin.minValue = data[i].bonusStats;
                        skin.maxValue = data[i].maxStats;
                        skin.price = data[i].price;
                        skin.description = data[i].description;
                        skins.Add(skin);
                    }
                }else{
                    Debug.LogError("Количество скинов в абилке "+base.gameObject.name+" и в облаке не совпадает! "+skins.Count+" в магазине и "+data.Length+" в таблице",customize);
                }
            }
        }
    }

    public override void Select(int index)
    {
        SelectSkin(index);
    }

    /// <summary>
    /// Wraps at the ends. With 4 skins, 0 and -1 give 3, and 3 and +1 give 0.
    /// </summary>
    public void ChangeSkin(int step){
        int index = selectedSkin + step;
        if (index < 0) {
            index = skins.Count-1;
        }else if (index>= skins.Count) {
            index = 0;
        }
        SetSkin(index);
    }

    /// <summary>
    /// Alternative UI only: updates the preview's texts and variant to any index, without buying.
    /// </summary>
    private void SetTemplateCustomize(int index){
        if(GameManager.Instance.isAlternativeUI && templateCustomizeAbility != null){
            templateSkin.skinName.text = skins[index].name;
            templateSkin.descriptionText.text = skins[index].description;
            templateSkin.index = index;
            if(skins[index].bought){
                templateSkin.stateText.gameObject.SetActive(true);
                templateSkin.priceText.gameObject.SetActive(false);
            }else{
                templateSkin.stateText.gameObject.SetActive(false);
                templateSkin.priceText.gameObject.SetActive(true);
                templateSkin.priceText.text = skins[index].price.ToString();
            }
            templateCustomizeAbility.SetCustom(index);
        }
    }

    /// <summary>
    /// Browsing. A bought skin becomes active and is saved. An unbought one moves selectedSkin only
    /// in alternative UI and is never bought here.
    /// </summary>
    public void SetSkin(int index){

        SetTemplateCustomize(index);
        if(skins[index].bought){
            this.selectedSkin = index;
            customize.SetCustom(selectedSkin);
            
            SavePlayerPrefs();
            UpdateOtherItems(selectedSkin);
        }else if(GameManager.Instance.isAlternativeUI){
            this.selectedSkin = index;
        }
        
        if(ChangeSkinEvent != null)
            ChangeSkinEvent(this.selectedSkin);

        if(!GameManager.Instance.isAlternativeUI){
            foreach (SkinShopItem skinShopItem in skinsItems)
            {
                skinShopItem.stateText.text = "Select";
            }
            skinsItems[selectedSkin].stateText.text = "Selected";
        }else{
                skinsItems[0].stateText.text = "Selected";
        }
    }

    /// <summary>
    /// If BuyCustom succeeds, the recursive call takes the bought branch, which applies, saves and
    /// updates the other items. ChangeSkinEvent is then raised by both the inner and the outer
    /// call.
    /// </summary>
    public void SelectSkin(int index){

        SetTemplateCustomize(index);
        if(skins[index].bought){
            this.selectedSkin = index;
            customize.SetCustom(selectedSkin);
            
            SavePlayerPrefs();
            UpdateOtherItems(selectedSkin);
        }else if(BuyCustom(index)){
            skinsItems[index].Bought = true;
            skinsItems[index].priceText.gameObject.SetActive(false);
            this.selectedSkin = index;
            customize.SetCustom(selectedSkin);

            SelectSkin(index);
        }else if(GameManager.Instance.isAlternativeUI){
            this.selectedSkin = index;
        }


        if(ChangeSkinEvent != null)
            ChangeSkinEvent(this.selectedSkin);

        if(!GameManager.Instance.isAlternativeUI){
            foreach (SkinShopItem skinShopItem in skinsItems)
            {
                skinShopItem.stateText.text = "Select";
            }
            skinsItems[selectedSkin].stateText.text = "Selected";
        }else{
                skinsItems[0].stateText.text = "Selected";
        }
    }

   

    //Redraw all aility sub items 
    public override void OnOpen()
    {
        // Re-applies the current skin to the other items each time the panel opens.
        UpdateOtherItems(selectedSkin);
    }

    public override void OnClose()
    {
    }

    void CheckItems()
    {
        foreach (var item in otherItems)
        {
            item.CheckMannequins();
        }
    }

    /// <summary>
    /// On the first call it creates any missing mannequins and collects from each one a child of
    /// customize's runtime type, inactive children included. Items without such a child are
    /// skipped. Later calls reuse this cache.
    /// </summary>
    void UpdateOtherItems(int index)
    {
        if (otherCustomizeAbillities == null || otherCustomizeAbillities.Count == 0)
        {
            otherCustomizeAbillities = new List<CustomizeAbillity>();
            foreach (var item in otherItems)
            {
                if (item.mannequin == null)
                    Mannequin.CreateMannequin(item);
                
                var pretender = item.mannequin.GetComponentInChildren(this.customize.GetType(), true) as CustomizeAbillity;
                if (pretender)
                {
                    otherCustomizeAbillities.Add(pretender);
                }
            }
        }

        foreach (var item in otherCustomizeAbillities)
        {
            item.SetCustom(index);
        }
    }

    /// <summary>
    /// Charges the price only for an unbought skin. On success it marks the skin bought and records
    /// the selection, and it reports index+1, so skin 0 is sent as item 1. On failure it calls
    /// SetCustom with no argument. Nothing is saved here; SelectSkin saves afterwards.
    /// </summary>
    public virtual bool BuyCustom(int index)
    {
        var skinItem = skinsItems[index];
        if (!skinItem.Skin.bought && GameManager.Instance.Buy(skinItem.Skin.price))
        {
            skinItem.Skin.bought = true;
            this.customize.selected = index;
            CallBuyEvent(index+1);
            return true;
        }
        else
        {
            this.customize.SetCustom();
        }
        return false;
    }

    /// <summary>
    /// Keys are built from customize's type. Skin 0 is not stored because LoadPlayerPrefs always
    /// marks it bought.
    /// </summary>
    void SavePlayerPrefs()
    {
        PlayerPrefs.SetInt("Customizable_" + this.customize.GetType() + "_selected", this.selectedSkin);
        for (int i = 1; i < skins.Count; i++)
        {
            PlayerPrefs.SetInt("Customizable_" + this.customize.GetType()+"_" + i + "_bought", skins[i].bought ? 1 : 0);
        }
    }

    /// <summary>
    /// A missing key reads 0, so the selection falls back to 0 and the skin counts as unbought.
    /// </summary>
    void LoadPlayerPrefs()
    {
        this.customize.selected = PlayerPrefs.GetInt("Customizable_" + this.customize.GetType() + "_selected");
        skins[0].bought = true;
        for (int i = 1; i < skins.Count; i++)
        {
            skins[i].bought = PlayerPrefs.GetInt("Customizable_" + this.customize.GetType()+"_" + i + "_bought") == 0 ? false : true;
        }
    }

    /// <summary>
    /// Takes the first ability whose full type name matches. With no match, customize keeps its
    /// inspector value.
    /// </summary>
    void FindCustomize(){
        foreach (var a in Player.Instance.abilities)
        {
            string t = a.GetType().FullName;
            if(string.Equals(t, customizeName)){
                customize = a as CustomizeAbillity;
                break;
            }
        }
    }
}
