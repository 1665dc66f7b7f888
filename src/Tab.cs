/*
 * A shop tab that may have to be bought. A paid tab finds its ability by short type name and loads
 * its bought flag for that ability and the current skin. While unbought it shows a lock icon and
 * registers itself as a deactivator on the ability; it re-checks whenever the skin changes. An
 * unpaid tab disables this component. Select passes the index to ShopController.SelectTab.
 */
using System.Collections.Generic;
using UnityEngine;

using GameCore;

public class Tab : MonoBehaviour {
	[Header("Покупается ли таба")]
	public bool paid = false;

	[ColorBackground(ColorBackground.ColorType.DebugOnly)]
	public string connectedAbilityTypeName;
	public Ability connectedAbility;

	public int price;

	public bool bought;

	public GameObject lockIcon;

	/// <summary>
	/// Set by ShopController.Initialize to the tab's position in the filtered list.
	/// </summary>
	internal int index;
	int selectedSkin;

	void OnValidate(){
		if(connectedAbility != null){
			connectedAbilityTypeName = connectedAbility.GetType().Name;
		}
		if(lockIcon)
			lockIcon.SetActive(paid && !bought);
	}

	public void Initialize(){
		if(paid){
			FindAbility();
			LoadPlayerPrefs();
			if(SkinsShop.Instance != null)
				SkinsShop.Instance.ChangeSkinEvent += this.SkinChecking;
		}else{
			this.enabled = false;
		}
		UpdateTab();
	}

	/// <summary>
	/// Reloads only when the reported skin differs from the cached one. LoadPlayerPrefs then reads
	/// the new skin from SkinsShop.Instance.
	/// </summary>
	void SkinChecking(int skinNumber){
		if(selectedSkin != skinNumber){
			LoadPlayerPrefs();
			UpdateTab();
		}
	}

	public void Buy(){
		bought = true;
		SavePlayerPrefs();
		UpdateTab();
	}

	public void Select(){
		ShopController.Instance.SelectTab(index);
	}

	void FindAbility(){
		List<Ability> abilities = Player.Instance.abilities;
		// There is no break, so the last matching ability wins.
		foreach (var item in abilities)
		{
			if(item.GetType().Name.Equals(connectedAbilityTypeName)){
				connectedAbility = item;
			}
		}
	}

	void LoadPlayerPrefs()
    {
		if(SkinsShop.Instance != null){
			selectedSkin = SkinsShop.Instance.selectedSkin;
		}
		// The flag is stored per ability type and skin, for example "paidTabBough_" plus the name
		// plus "_skin2". A missing key means not bought.
		bought = PlayerPrefs.GetInt("paidTabBough_"+ connectedAbilityTypeName + "_skin" + selectedSkin) == 0 ? false : true;
	}

	void SavePlayerPrefs()
    {
		PlayerPrefs.SetInt("paidTabBough_"+ connectedAbilityTypeName + "_skin" + selectedSkin, bought ? 1 : 0);
	}

	void UpdateTab(){
		if(lockIcon != null){
			lockIcon.SetActive(paid && !bought);
		}
		if(paid && connectedAbility != null){
			if(!bought){
				connectedAbility.AddDeactivator(this);
			}else{
				connectedAbility.RemoveDeactivator(this);
			}
		}
	}

}
