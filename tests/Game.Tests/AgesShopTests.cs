using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The Ages tab: Cub (free), Young (150) and Adult (400); the cards show the current age first.
	public class AgesShopTests : TestWorld
	{
		void IntoAgesTab(int money)
		{
			PlayerPrefs.SetInt("money", money);
			IntoGame();
			Engine.RunFrames(2);
			Click("ShopButton");
			Click("AgesTab");
		}

		static string Click(string button)
		{
			var result = Commands.Run("click " + button);
			Engine.RunFrames(1);
			return result;
		}

		static int Money => GameManager.Instance.Money;

		[Fact]
		public void BuyingTheNextAgeTakesItsPriceAndThePlayerGrowsToIt()
		{
			IntoAgesTab(600);
			Assert.Contains("Name text=\"Cub\"", Commands.Screen());
			Assert.Null(Click("BuyAge"));
			var screen = Commands.Screen();
			Assert.Contains("ShopMoney text=\"450\"", screen);
			Assert.Contains("Player at (2.0, 0.0, 2.0) health 100/100 skin Brown age Young size 1.25", screen);
			Assert.Equal(new[] { "Young", "Adult", "Cub" }, AgesShop.Instance.ageShopItems.Select(card => card.ageName.text));
			Assert.Contains("AgePrice text=\"400\"", screen);
			Assert.Contains("Mannequin at (960.0, 540.0, 0.0) skin Brown age Young size 1.25", screen);
		}

		// The harmless mistake: an age dearer than the money is refused and stays on offer.
		[Fact]
		public void AnAgeDearerThanTheMoneyIsRefusedAndTheAgeStays()
		{
			IntoAgesTab(100);
			Assert.Null(Click("BuyAge"));
			Assert.Equal(100, Money);
			Assert.Contains("age Cub size 1.00", Commands.Screen());
			Assert.Contains("AgePrice text=\"150\"", Commands.Screen());
			Assert.Equal("no active button Grow", Click("Grow"));
			Assert.Equal(0, PlayerPrefs.GetInt("Customizable_AgeAbility_1_bought"));
		}

		// Bought ages are read again at the next start; past the last age the button grows the
		// animal back to the first, and bought ages are grown to again for free.
		[Fact]
		public void BoughtAgesAreKeptAcrossARestartAndGrownToAgainForFree()
		{
			IntoAgesTab(600);
			Click("BuyAge");
			Click("BuyAge");
			Assert.Equal(50, Money);
			Assert.Equal("Adult", Player.Instance.GetAbility<AgeAbility>().currentAge.name);

			Engine.Reset();
			PlayerPrefs.ReloadFromDisk();
			Scenes.Register();
			SceneManager.LoadScene(0);
			Engine.RunFrames(10);
			Click("FreePlay");
			Engine.RunFrames(2);
			Assert.Contains("age Adult size 1.50", Commands.Screen());
			Click("ShopButton");
			Click("AgesTab");
			Assert.Null(Click("Grow"));
			Assert.Contains("age Cub size 1.00", Commands.Screen());
			Assert.Null(Click("Grow"));
			Assert.Contains("age Young size 1.25", Commands.Screen());
			Assert.Equal(50, Money);
		}
	}
}
