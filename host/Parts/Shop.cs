// The shop, in the game and in the menu: the shop button opens the shop panel with its tabs. The
// skins tab holds a card per skin (pressing a card buys it, then selects it; the arrows preview the
// skins and page the cards); the player wears the selected skin, and the lose panel shows the dead
// animal in it. The upgrade tabs hold a row per ability (its level bar, the price of the next level
// and its Upgrade button); the Howl tab is paid: the howl stays locked until the tab is bought on
// the buy screen that opens over it. Levels and bought tabs are kept per skin. The Ages tab holds a
// card per age of the player (the current age first, each on a model of that age) and the button
// that buys the next age and grows to it (Buy while it isn't bought, Grow once it is); the menu's
// animal has no ages, so no Ages tab there. More tabs are added in BuildShop with AddShopTab.
using System.Collections.Generic;
using System.Linq;
using TELLEREN;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		// The skins: a material each, worn by the player and by the shop's models; the levels of a
		// base upgrade start at the skin's bonus and stop at its maximum.
		static readonly (string name, int price, string description, int bonus, int max)[] skinList =
		{
			("Brown", 0, "The coat it was born with", 0, 3),
			("Red", 100, "A fox-red coat", 0, 4),
			("Golden", 500, "A coat that shines", 1, 5),
		};

		// The prices of the player's ages (the growing job's ages), by name.
		static readonly (string name, int price)[] ageList = { ("Cub", 0), ("Young", 150), ("Adult", 400) };

		static partial void Shop(GameScene s)
		{
			var shop = BuildShop(s.canvas, s.gameManager, s.player);
			s.ui.moneyCounters = s.ui.moneyCounters.Append(shop.transform.Find("ShopMoney").GetComponent<Text>()).ToArray();
			s.ui.shopButton.AddComponent<Image>();
			s.ui.shopButton.AddComponent<Button>().onClick.AddListener(s.gameManager.ButtonShop);

			// The lose panel shows the dead animal in the player's skin.
			var lose = s.gameManager.losePanel;
			var playerSkin = (CustomizeMaterialAbility)shop.skinsShop.customize;
			var deadAnimal = ShopModel<ShopItem>("DeadAnimal", lose.transform, playerSkin);
			Add<DeadAnimalChecker>(lose, d => { d.playerCustomize = playerSkin; d.deadAnimalItem = deadAnimal; });

			// What a level of the upgraded stats adds.
			s.player.GetComponentInChildren<Health>(true).perLevelBonus = 10;
			s.player.GetComponentInChildren<Endurance>(true).perLevelBonus = 10;
		}

		static partial void ShopMenu(MenuScene m)
		{
			var shop = BuildShop(m.canvas, m.gameManager, m.player);
			Add<UIController>(Root("UIController"), ui => ui.moneyCounters = new[] { shop.transform.Find("ShopMoney").GetComponent<Text>() });
			Button("Shop", m.canvas.Find("SelectModePanel"), m.gameManager.ButtonShop);
		}

		// The shop panel of a scene (the game manager's shopPanel) and the player's skin ability.
		static ShopController BuildShop(Transform canvas, GameManager gameManager, Player player)
		{
			var materials = skinList.Select(skin => new Material((Shader)null) { name = skin.name }).ToArray();
			var playerSkin = WearSkins(player.transform.Find("Model"), player.transform, materials);

			// The analytics config in Resources, with the shops' buy event.
			var buyEvents = ScriptableObject.CreateInstance<TELLEREN_ModuleBasic>();
			buyEvents.availableEvents = new List<TELLEREN_Event> { new TELLEREN_Event { Event = "Buy Item", Keys = "%type%;%item%;%level%", GameObjSearchName = "" } };
			var analytics = ScriptableObject.CreateInstance<TELLEREN_Core>();
			analytics.connectedModules = new List<TELLEREN_ModuleBasic> { buyEvents };
			Resources.Register("TELLEREN_CoreCfg", analytics);

			var panel = Overlay("ShopPanel", canvas);
			panel.SetActive(false);
			var shop = panel.AddComponent<ShopController>();
			Text("ShopMoney", panel.transform);
			var tabs = Panel("Tabs", panel.transform);
			((RectTransform)tabs.transform).sizeDelta = new Vector2(600, 100);
			Add<GridLayoutGroup>(tabs, g => { g.cellSize = new Vector2(250, 100); g.spacing = new Vector2(20, 0); });
			Add<GridLayoutScaler>(tabs, g => g.shopCtrl = shop);
			Button("CloseShop", panel.transform, gameManager.ButtonResume);
			gameManager.shopPanel = panel;

			var skins = shop.skinsShop = AddShopTab<SkinsShop>(shop, "Skins").panel;
			skins.mainShop = true;
			skins.customize = playerSkin;
			skins.customizeName = playerSkin.GetType().FullName;
			skins.skins = skinList.Select(s => new Skin { name = s.name, price = s.price, description = s.description, minValue = s.bonus, maxValue = s.max }).ToList();
			var view = Panel("Cards", skins.transform).AddComponent<ScrollRect>();
			view.content = (RectTransform)Panel("Content", view.transform).transform;
			var grid = Panel("Grid", view.content).AddComponent<GridLayoutGroup>();
			var card = skins.templateSkin = ShopModel<SkinShopItem>("SkinCard", grid.transform, playerSkin);
			card.shop = skins;
			card.skinName = Text("Name", card.transform);
			card.descriptionText = Text("Description", card.transform);
			card.priceText = Text("Price", card.transform);
			card.stateText = Text("State", card.transform);
			card.gameObject.AddComponent<Image>();
			card.gameObject.AddComponent<Button>().onClick.AddListener(card.Select);
			var pages = view.gameObject.AddComponent<ScrollViewHelper>();
			pages.itemsPerScroll = 1;
			Button("ScrollLeft", skins.transform, pages.ScrollLeft);
			Button("ScrollRight", skins.transform, pages.ScrollRight);
			Button("PreviousSkin", skins.transform, () => skins.ChangeSkin(-1));
			Button("NextSkin", skins.transform, () => skins.ChangeSkin(1));

			UpgradeTab(shop, player, "Upgrades", ("Health", typeof(Health), new[] { 50, 100, 150, 200, 250 }, true),
				("Endurance", typeof(Endurance), new[] { 30, 60, 90 }, false), ("Sleep", typeof(SleepAbility), new[] { 40, 80 }, false));
			var howl = UpgradeTab(shop, player, "Howl", ("Howl", typeof(HowlAbility), new[] { 100, 200, 300 }, false));
			if (howl != null)
			{
				howl.paid = true;
				howl.price = 200;
				howl.connectedAbilityTypeName = nameof(HowlAbility);
				howl.lockIcon = Text("Lock", howl.transform, "Locked").gameObject;
			}
			var playerAge = player.GetComponentInChildren<AgeAbility>(true);
			if (playerAge != null)
				AgesTab(shop, playerAge, playerSkin);
			// Over the tabs: a locked paid tab offers itself here.
			var buyTab = Overlay("BuyTabScreen", panel.transform);
			buyTab.SetActive(false);
			var buyScreen = shop.buyTabScreen = buyTab.AddComponent<BuyTabScreen>();
			buyScreen.priceText = Text("TabPrice", buyTab.transform);
			Button("BuyTab", buyTab.transform, buyScreen.Buy);
			Button("CloseBuyTab", buyTab.transform, buyScreen.Close);
			return shop;
		}

		// An upgrade tab with a row for each of the abilities the scene's player holds (the menu's
		// animal holds none of them); with no row, no tab.
		static Tab UpgradeTab(ShopController shop, Player player, string name, params (string name, System.Type ability, int[] prices, bool baseUpgrade)[] rows)
		{
			rows = rows.Where(r => player.GetComponentInChildren(r.ability, true) != null).ToArray();
			if (rows.Length == 0) return null;
			var (panel, tab) = AddShopTab<AbilitiesShop>(shop, name);
			foreach (var r in rows)
			{
				var row = Panel(r.name + "Row", panel.transform).AddComponent<UpgradableAbility>();
				row.abilityTypeName = r.ability.FullName;
				row.levelsPrices = r.prices;
				row.baseUpgrade = r.baseUpgrade;
				row.nameText = Text("Name", row.transform, r.name);
				row.bar = Panel("Level", row.transform).AddComponent<Bar>();
				row.bar.segmentTemplate = Image("Segment", row.bar.transform, true);
				row.priceText = Text("Price", row.transform);
				row.buyButton = Button("Upgrade", row.transform, row.Upgrade).gameObject;
			}
			return tab;
		}

		static void AgesTab(ShopController shop, AgeAbility playerAge, CustomizeMaterialAbility playerSkin)
		{
			var ages = AddShopTab<AgesShop>(shop, "Ages").panel;
			ages.ageAbility = playerAge;
			ages.customizeName = playerAge.GetType().FullName;
			ages.ageItems = ageList.Select(a => new AgesShop.AgeItem { age = playerAge.ages.Find(age => age.name == a.name), price = a.price }).ToList();
			ages.ageShopItems = ageList.Select(a =>
			{
				var card = ShopModel<AgesShopItem>("AgeCard", ages.transform, playerSkin);
				card.ageName = Text("Name", card.transform);
				Add<AgeAbility>(Child("AgeAbility", card.mannequinTarget), m => m.ages = playerAge.ages);
				return card;
			}).ToArray();
			ages.priceText = Text("AgePrice", ages.transform);
			ages.buttonBuy = Button("BuyAge", ages.transform, ages.UpgradeAge).gameObject;
			ages.buttonGrow = Button("Grow", ages.transform, ages.UpgradeAge).gameObject;
		}

		// A tab: its button on the tab bar (Tab.Select) and its panel.
		static (T panel, Tab tab) AddShopTab<T>(ShopController shop, string name) where T : ShopPanel
		{
			var button = Button(name + "Tab", shop.transform.Find("Tabs"), null);
			var tab = button.gameObject.AddComponent<Tab>();
			button.onClick.AddListener(tab.Select);
			var panel = Panel(name + "Panel", shop.transform, false).AddComponent<T>();
			shop.tabs.Add(new ShopController.ShopTab { name = button.name, panel = panel, button = button.GetComponent<Image>() });
			return (panel, tab);
		}

		// A shop item with its preview image and the model (a mannequin once the item initializes)
		// that wears the skins of the given ability.
		static T ShopModel<T>(string name, Transform parent, CustomizeMaterialAbility skins) where T : ShopItem
		{
			var item = Panel(name, parent).AddComponent<T>();
			item.skinImage = Panel("Preview", item.transform).AddComponent<RawImage>();
			item.mannequinTarget = Child("Mannequin", item.transform).transform;
			WearSkins(item.mannequinTarget, item.mannequinTarget, skins.skins.Select(skin => skin.materials[0]).ToArray());
			return item;
		}

		static CustomizeMaterialAbility WearSkins(Transform model, Transform owner, Material[] materials)
		{
			model.gameObject.AddComponent<SkinnedMeshRenderer>().sharedMaterial = materials[0];
			return Add<CustomizeMaterialAbility>(Child("CustomizeMaterialAbility", owner), c =>
			{
				c.RootForFind = model;
				c.skins = materials.Select(m => new CustomizeMaterialAbility.Skin { materials = new[] { m } }).ToArray();
			});
		}
	}
}
