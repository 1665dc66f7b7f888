/*
 * Checks the skins shop through clicks on its cards and arrows, the player's money and the worn
 * material, in game and from the menu. IntoGameWithMoney stores the money in PlayerPrefs before
 * IntoGame, so the game starts with that amount. Click passes a 1-based index to the click command
 * for the N-th object of that name and then runs one frame so the shop can update. Card reads the
 * shop's N-th SkinShopItem or one of its text children, and Worn reads the material name on the
 * player's first customizable renderer.
 */
using Host;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// The skins shop: Brown (free), Red (100) and Golden (500); card N is the N-th skin.
	public class ShopTests : TestWorld
	{
		void IntoGameWithMoney(int money)
		{
			// The amount must be stored before IntoGame starts the game.
			PlayerPrefs.SetInt("money", money);
			IntoGame();
			Engine.RunFrames(2);
		}

		static string Click(string button, int nth = 1)
		{
			var result = Commands.Run("click " + button + " " + nth);
			Engine.RunFrames(1);
			return result;
		}

		static SkinShopItem Card(int nth)
		{
			// The 1-based card number becomes a 0-based index, so card 1 is Brown.
			return ShopController.Instance.skinsShop.GetComponentsInChildren<SkinShopItem>()[nth - 1];
		}

		static string Card(int nth, string text)
		{
			return Card(nth).transform.Find(text).GetComponent<Text>().text;
		}

		static string Worn()
		{
			return Player.Instance.GetAbility<CustomizeMaterialAbility>().renderers[0].sharedMaterial.name;
		}

		[Fact]
		public void ASkinBoughtInTheShopTakesItsPriceAndThePlayerWearsIt()
		{
			IntoGameWithMoney(250);
			Assert.Null(Click("ShopButton"));
			Assert.Null(Click("SkinCard(Clone)", 2));
			var screen = Commands.Screen();
			// 250 less Red's price of 100 leaves 150.
			Assert.Contains("ShopMoney text=\"150\"", screen);
			Assert.Contains("Player at (2.0, 0.0, 2.0) health 100/100 skin Red", screen);
			Assert.Equal("Selected", Card(2, "State"));
			// Buying a skin also selects it, so Brown's card drops back to Select.
			Assert.Equal("Select", Card(1, "State"));
		}

		[Fact]
		public void ABoughtSkinIsSelectedAgainForFreeAndTheChoiceSurvivesARestartIntoTheMenuShop()
		{
			IntoGameWithMoney(250);
			Click("ShopButton");
			Click("SkinCard(Clone)", 2);
			Click("SkinCard(Clone)", 1);
			Assert.Equal("Brown", Worn());
			Click("SkinCard(Clone)", 2);
			Assert.Equal("Red", Worn());
			// The money is still 150 after choosing Red a second time, so selecting an owned skin
			// costs nothing.
			Assert.Equal(150, GameManager.Instance.Money);

			Click("CloseShop");
			Click("Pause");
			Click("MainMenu");
			Engine.RunFrames(3);
			// The worn skin stays Red on the way into the menu.
			Assert.Equal("Red", Worn());
			Assert.Null(Click("Shop"));
			Assert.Contains("ShopMoney text=\"150\"", Commands.Screen());
			Assert.Equal("Selected", Card(2, "State"));
			// An owned skin's card hides its price.
			Assert.False(Card(2).priceText.gameObject.activeSelf);
			Click("SkinCard(Clone)", 1);
			Click("CloseShop");
			Click("FreePlay");
			Engine.RunFrames(3);
			Assert.Equal("Brown", Worn());
			Assert.Equal(150, GameManager.Instance.Money);
		}

		// The harmless mistake: a skin dearer than the money is refused.
		[Fact]
		public void ASkinDearerThanTheMoneyIsRefusedAndTheSelectionStays()
		{
			IntoGameWithMoney(50);
			Click("ShopButton");
			// Golden costs 500, more than the 50 held, and the refused purchase still returns
			// null.
			Assert.Null(Click("SkinCard(Clone)", 3));
			Assert.Equal(50, GameManager.Instance.Money);
			Assert.Equal("Brown", Worn());
			Assert.Equal("Selected", Card(1, "State"));
			Assert.True(Card(3).priceText.gameObject.activeSelf);
			// The bought flag for skin index 2 stays 0; PlayerPrefs.GetInt also returns 0 for a
			// key that was never set.
			Assert.Equal(0, PlayerPrefs.GetInt("Customizable_CustomizeMaterialAbility_2_bought"));
		}

		// The arrows wear the next owned skin; an unowned one leaves the selection as it is.
		[Fact]
		public void TheArrowsSelectOwnedSkinsOnly()
		{
			// 100 buys Red exactly and leaves 0, as checked at the end.
			IntoGameWithMoney(100);
			Click("ShopButton");
			Click("SkinCard(Clone)", 2);
			Click("PreviousSkin");
			Assert.Equal("Brown", Worn());
			Click("NextSkin");
			Assert.Equal("Red", Worn());
			// The next skin after Red is Golden, which is not owned, so Red stays worn and
			// selected.
			Click("NextSkin");
			Assert.Equal("Red", Worn());
			Assert.Equal("Selected", Card(2, "State"));
			Assert.Equal(0, GameManager.Instance.Money);
		}

		[Fact]
		public void TheDeadAnimalOnTheLosePanelWearsThePlayersSkin()
		{
			IntoGameWithMoney(500);
			Click("ShopButton");
			Click("SkinCard(Clone)", 3);
			Click("CloseShop");
			// 1000 is far more than the full 100 health, so a single hit kills the player.
			Player.Instance.GetAbility<Health>().ApplyDamage(null, "test", 1000);
			Engine.RunFrames(2);
			Assert.True(GameManager.Instance.losePanel.activeSelf);
			var dead = GameManager.Instance.losePanel.transform.Find("DeadAnimal").GetComponent<ShopItem>();
			// Index 2 is Golden, the third skin, the one bought with the 500.
			Assert.Equal(2, dead.mannequin.mainCustomize.selected);
		}

		[Fact]
		public void TheCardsArePagedOneAtATimeWithinTheEnds()
		{
			IntoGameWithMoney(0);
			Click("ShopButton");
			var cards = ShopController.Instance.skinsShop.GetComponentInChildren<ScrollRect>();
			Click("ScrollRight");
			Engine.RunFrames(10);
			// One step right moves the cards to about 1/3, and ten frames let the scroll settle;
			// at that step size, two more reach the right end and later steps are held at 1.
			Assert.InRange(cards.horizontalNormalizedPosition, 1 / 3f - 0.01f, 1 / 3f + 0.01f);
			for (int i = 0; i < 4; i++) Click("ScrollRight");
			Engine.RunFrames(10);
			Assert.InRange(cards.horizontalNormalizedPosition, 0.99f, 1f);
			for (int i = 0; i < 4; i++) Click("ScrollLeft");
			Engine.RunFrames(10);
			// Four steps left from the end are more than needed, and the position stops at 0.
			Assert.InRange(cards.horizontalNormalizedPosition, 0f, 0.01f);
		}

		// The alternative interface previews each skin on the one template card.
		[Fact]
		public void InTheAlternativeInterfaceTheArrowsChangeThePreview()
		{
			// While subscribed, the handler switches the interface to Alternative on each scene
			// load; it is removed at once so later loads in this test are not changed.
			UnityAction<Scene, LoadSceneMode> alternative = (scene, mode) =>
			{
				if (InterfaceChanger.Instance != null)
					InterfaceChanger.Instance.interfaceType = InterfaceTypes.Alternative;
			};
			SceneManager.sceneLoaded += alternative;
			IntoGameWithMoney(0);
			SceneManager.sceneLoaded -= alternative;
			Click("ShopButton");
			Click("NextSkin");
			var template = ShopController.Instance.skinsShop.templateSkin;
			// A UnityEngine.Object converts to false when null or destroyed, so this checks that a
			// template card exists.
			Assert.True(template);
			Assert.Equal("Red", template.skinName.text);
			// Index 1 is Red, the skin after the starting Brown.
			Assert.Equal(1, template.mannequin.mainCustomize.selected);
		}

		// After a drag the arrows page on from where the cards were left.
		[Fact]
		public void AfterADragTheArrowsPageFromWhereTheCardsAre()
		{
			IntoGameWithMoney(0);
			Click("ShopButton");
			var cards = ShopController.Instance.skinsShop.GetComponentInChildren<ScrollRect>();
			Click("ScrollRight");
			Engine.RunFrames(10);
			// Setting the position directly stands in for a drag to the right end.
			cards.horizontalNormalizedPosition = 1;
			Click("ScrollLeft");
			Engine.RunFrames(10);
			// From 1, one step left gives 2/3, not a step from the 1/3 the arrow had reached
			// before.
			Assert.InRange(cards.horizontalNormalizedPosition, 2 / 3f - 0.01f, 2 / 3f + 0.01f);
		}

		// A bot (no player) gets a random skin of its own; an index past the last wraps to the first.
		[Fact]
		public void ABotWearsARandomSkinAndAnIndexPastTheLastWrapsToTheFirst()
		{
			IntoGameWithMoney(0);
			var bot = new GameObject("Bot");
			var model = new GameObject("Model");
			model.transform.SetParent(bot.transform);
			var renderer = model.AddComponent<SkinnedMeshRenderer>();
			var player = Player.Instance.GetAbility<CustomizeMaterialAbility>();
			// The clone of the player's ability carries the same skins list, so its picks can be
			// compared with the player's materials.
			var skin = Object.Instantiate(player, bot.transform);
			skin.RootForFind = model.transform;
			// A selection of -1 means no skin has been chosen, so the Bot picks one when it
			// starts.
			skin.selected = -1;
			bot.AddComponent<Bot>();
			Engine.RunFrames(2);
			// Three skins give valid indices 0 to 2.
			Assert.InRange(skin.selected, 0, 2);
			Assert.Same(player.skins[skin.selected].materials[0], renderer.sharedMaterial);
			// Index 3 is one past the last of three skins, so it wraps to 0, Brown.
			skin.SetCustom(3);
			Assert.Equal(0, skin.selected);
			Assert.Equal("Brown", renderer.sharedMaterial.name);
		}
	}
}
