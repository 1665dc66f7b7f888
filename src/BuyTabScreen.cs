using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers a locked paid shop tab for its price. Buying unlocks the tab; closing goes back to the tab
/// that was open before.
/// </summary>
public class BuyTabScreen : MonoBehaviour
{
	public Text priceText;

	Tab tab;
	int previousTab;

	public void Show(Tab tab, int previousTab)
	{
		this.tab = tab;
		this.previousTab = previousTab;
		if (priceText != null)
			priceText.text = tab.price.ToString();
		gameObject.SetActive(true);
	}

	// Buy button. Without enough money nothing is taken and the screen stays open.
	public void Buy()
	{
		if (tab != null && GameManager.Instance.Buy(tab.price))
		{
			tab.Buy();
			tab = null;
			gameObject.SetActive(false);
		}
	}

	// Close button.
	public void Close()
	{
		Tab closedTab = tab;
		tab = null;
		gameObject.SetActive(false);
		// Going back to the locked tab itself would only open this screen again.
		if (closedTab != null && previousTab != closedTab.index)
			ShopController.Instance.SelectTab(previousTab);
	}
}
