/*
 * Tests for the upgrade shop: each test starts a game with a set amount of money, opens the shop
 * and presses its buttons by name through Commands, then checks money, levels, stats and the
 * screen's text. Click lets one frame run after each press so the interface has settled before the
 * checks, and Row finds an upgrade row by its name.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The upgrade tabs: Health (50, 100, 150, 200, 250; a base upgrade: Brown 0..3, Golden 1..5),
	// Endurance (30, 60, 90) and Sleep (40, 80); the Howl tab is paid (200) and holds the howl's row.
	public class UpgradeShopTests : TestWorld
	{
		void IntoShop(int money, string mode = "FreePlay")
		{
			// Set before IntoGame, so the money is already in place when the game starts.
			PlayerPrefs.SetInt("money", money);
			IntoGame(mode);
			Engine.RunFrames(2);
			Click("ShopButton");
		}

		static string Click(string button, int nth = 1)
		{
			// Run returns null when the press works and a message when it doesn't; nth picks among
			// buttons of the same name, such as the skin cards.
			var result = Commands.Run("click " + button + " " + nth);
			Engine.RunFrames(1);
			return result;
		}

		static UpgradableAbility Row(string name)
		{
			// Passing true includes inactive objects, so a hidden row such as Sleep in an online
			// game is still found.
			return Object.FindObjectsOfType<UpgradableAbility>(true).First(r => r.name == name + "Row");
		}

		static int Money => GameManager.Instance.Money;
		static HowlAbility Howl => Player.Instance.GetAbility<HowlAbility>();

		[Fact]
		public void AnUpgradeTakesItsPriceAndRaisesTheLevelAndTheStat()
		{
			IntoShop(1000);
			Assert.Null(Click("UpgradesTab"));
			Assert.Null(Click("Upgrade"));
			var screen = Commands.Screen();
			Assert.Contains("ShopMoney text=\"950\"", screen);
			Assert.Contains("health 110/110", screen);
			Assert.Contains("Segment 1 fill=1.00", screen);
			Assert.Equal("100", Row("Health").priceText.text);
			Assert.Equal(1, Player.Instance.GetAbility<Health>().level);
		}

		// The harmless mistakes: past the last level, and with too little money.
		[Fact]
		public void AnUpgradePastTheLastLevelOrDearerThanTheMoneyIsRefused()
		{
			IntoShop(510);
			Click("UpgradesTab");
			// With 510, the prices 50 + 100 + 150 leave 210 and reach level 3, the Brown base's
			// last, so the buy button hides.
			for (int i = 0; i < 3; i++) Click("Upgrade");
			var health = Row("Health");
			Assert.Equal(3, health.ability.level);
			Assert.False(health.buyButton.activeSelf);
			health.Upgrade();
			Assert.Equal(210, Money);
			Assert.Equal(3, health.ability.level);

			// With Health's button hidden, the first Upgrade here is Endurance's: 30 + 60 + 90
			// leave 30, less than Sleep's 40.
			for (int i = 0; i < 3; i++) Click("Upgrade");
			Assert.Equal(30, Money);
			Row("Sleep").Upgrade();
			Assert.Equal(30, Money);
			Assert.Equal(0, Row("Sleep").ability.level);
			Assert.Equal("40", Row("Sleep").priceText.text);
		}

		[Fact]
		public void APaidTabStaysLockedUntilBoughtThenUnlocksItsAbility()
		{
			IntoShop(350);
			Assert.False(Howl.active);
			Assert.Null(Click("HowlTab"));
			Assert.Contains("TabPrice text=\"200\"", Commands.Screen());
			// While the buy screen of a paid tab is open, the shop can't be closed.
			Assert.Equal("button CloseShop can't be pressed", Click("CloseShop"));
			Click("CloseBuyTab");
			Assert.True(ShopController.Instance.skinsShop.gameObject.activeSelf);
			Assert.Contains("Lock text=\"Locked\"", Commands.Screen());

			Click("HowlTab");
			Assert.Null(Click("BuyTab"));
			Assert.Equal(150, Money);
			Assert.True(Howl.active);
			Assert.DoesNotContain("Lock text", Commands.Screen());
			Assert.False(ShopController.Instance.buyTabScreen.gameObject.activeSelf);
			Click("CloseShop");
			Assert.Contains("Howl [button]", Commands.Screen());
		}

		[Fact]
		public void ATabDearerThanTheMoneyIsRefusedAndStaysOffered()
		{
			IntoShop(150);
			Click("HowlTab");
			Assert.Null(Click("BuyTab"));
			Assert.Equal(150, Money);
			Assert.False(Howl.active);
			Assert.True(ShopController.Instance.buyTabScreen.gameObject.activeSelf);
		}

		// Levels and paid tabs belong to the skin worn, and are read again at the next start.
		[Fact]
		public void LevelsAndTabsArePerSkinAndKeptAcrossARestart()
		{
			IntoShop(1000);
			Click("UpgradesTab");
			Click("Upgrade");
			Click("Upgrade");
			Click("HowlTab");
			Click("BuyTab");
			Click("SkinsTab");
			Click("SkinCard(Clone)", 3);
			// 1000 less 50, 100 and the tab's 200 leaves 650, so picking the third card took 500
			// more.
			Assert.Equal(150, Money);
			Assert.Equal(1, Row("Health").ability.level);
			Assert.Equal(5, Row("Health").bar.MaxValue);
			Assert.False(Howl.active);

			// A fresh start like TestWorld's, but with the same data folder, so what was saved is
			// read again.
			Engine.Reset();
			PlayerPrefs.ReloadFromDisk();
			Scenes.Register();
			SceneManager.LoadScene(0);
			Engine.RunFrames(10);
			Click("FreePlay");
			Engine.RunFrames(2);
			Assert.Contains("health 110/110 skin Golden", Commands.Screen());
			Assert.False(Howl.active);
			Click("ShopButton");
			// Back on the first skin: level 2 gives 120, and its Howl tab is still bought.
			Click("SkinCard(Clone)", 1);
			Assert.Equal(2, Player.Instance.GetAbility<Health>().level);
			Assert.Equal(120, Player.Instance.GetAbility<Health>().maxValue);
			Assert.True(Howl.active);
		}

		[Theory]
		[InlineData("FreePlay", true)]
		[InlineData("Multiplayer", false)]
		public void TheSleepRowIsHiddenInAnOnlineGame(string mode, bool shown)
		{
			// No money is needed, since only which rows show is checked.
			IntoShop(0, mode);
			Click("UpgradesTab");
			Assert.Equal(shown, Row("Sleep").gameObject.activeSelf);
			Assert.True(Row("Health").gameObject.activeSelf);
		}
	}
}
