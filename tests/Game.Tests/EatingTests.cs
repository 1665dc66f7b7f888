using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Along z -4: apples at x -4, a berry bush at -8, a boar at -13.5 and a pond from -23 to -17;
	// Home at (10, 0, 10). The player stands between the grid nodes where mushrooms grow.
	public class EatingTests : TestWorld
	{
		readonly Player player;

		// From the start into free play.
		public EatingTests()
		{
			IntoGame();
			player = Player.Instance;
		}

		T Stat<T>() where T : StatAbility => player.GetAbility<T>();

		void StandAt(float x, float z = -4)
		{
			player.transform.position = new Vector3(x, 0, z);
			Engine.RunFrames(2);
		}

		static string Act(string button, int frames)
		{
			var result = Commands.Run("click " + button);
			Engine.RunFrames(frames);
			return result;
		}

		static int Count(string what) => Regex.Matches(Commands.Screen(), what).Count;

		[Fact]
		public void TheEatButtonEatsTheFoodInReachOverTimeAndRaisesSatietyAndHealth()
		{
			StandAt(-4);
			Stat<Satiety>().Value = 50;
			Stat<Health>().Value = 50;
			Assert.Null(Act("Eat", 8));
			// Half an apple, and no button while it is eaten.
			Assert.Contains("Apple food eaten 0.56", Commands.Screen());
			Assert.DoesNotContain("Eat [button]", Commands.Screen());
			Engine.RunFrames(30);
			Assert.Equal(1, Count("Apple food"));
			Assert.InRange(Stat<Satiety>().Value, 69, 70);
			Assert.InRange(Stat<Health>().Value, 60, 61);

			// The second apple brings the button back.
			Assert.Null(Act("Eat", 30));
			var screen = Commands.Screen();
			Assert.Equal(0, Count("Apple food"));
			Assert.DoesNotContain("Eat [button]", screen);
			Assert.Contains("Money text=\"2\"", screen);
			Assert.InRange(Stat<Satiety>().Value, 88, 90);
		}

		[Fact]
		public void PressingEatWithNoFoodInReachEatsNothing()
		{
			StandAt(0, 0);
			Stat<Satiety>().Value = 50;
			Assert.Equal("no active button Eat", Act("Eat", 30));
			Assert.Equal(2, Count("Apple food eaten 0.00"));
			Assert.Contains("Money text=\"0\"", Commands.Screen());
			Assert.InRange(Stat<Satiety>().Value, 49, 50);
		}

		[Fact]
		public void InfiniteFoodStaysAndStartsOverWhenEaten()
		{
			StandAt(-8);
			Stat<Satiety>().Value = 50;
			Act("Eat", 20);
			var screen = Commands.Screen();
			Assert.True(screen.Contains("BerryBush food eaten 0.35"), screen);
			Assert.Contains("Money text=\"1\"", screen);
			Assert.InRange(Stat<Satiety>().Value, 62.5f, 64);
		}

		// The bite that finishes the bush counts too: all it ate is satiety, 10 a whole bush.
		[Fact]
		public void TheBiteThatFinishesTheBerryBushCounts()
		{
			var bush = GameObject.Find("BerryBush").GetComponent<Food>();
			bush.progress = 0.95f;
			StandAt(-8);
			Stat<Satiety>().Value = 50;
			Act("Eat", 3);
			var ate = 50 + 10 * (0.05f + bush.progress);
			// Less the little it wore off meanwhile.
			Assert.InRange(Stat<Satiety>().Value, ate - 0.2f, ate);
		}

		// A living boar is no food; its corpse is, whether it dies in reach or the player comes to it.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void APredatorEatsACorpse(bool killedInReach)
		{
			var boar = GameObject.Find("Boar").GetComponent<Bot>();
			if (killedInReach)
			{
				StandAt(-12);
				Assert.DoesNotContain("Eat [button]", Commands.Screen());
				Act("Attack", 20);
				Act("Attack", 20);
			}
			else
			{
				boar.GetAbility<Health>().ApplyDamage(null, "bite", 20);
				Engine.RunFrames(2);
				StandAt(-12);
			}
			Assert.Contains("Boar at (-13.5, 0.0, -4.0) health 0/20", Commands.Screen());
			Stat<Satiety>().Value = 10;
			Assert.Null(Act("Eat", 70));
			Assert.DoesNotContain("Boar", Commands.Screen());
			Assert.InRange(Stat<Satiety>().Value, 58, 60);
		}

		// Beside the pond the mouth is over dry land; over the water the button drinks.
		[Fact]
		public void TheDrinkButtonShowsOnlyWithTheMouthOverWaterAndEachDrinkAdds20()
		{
			StandAt(-16);
			Assert.DoesNotContain("Drink", Commands.Screen());
			StandAt(-20);
			Stat<WaterStat>().Value = 50;
			Assert.Null(Act("Drink", 1));
			Assert.Null(Act("Drink", 1));
			Assert.InRange(Stat<WaterStat>().Value, 89.9f, 90);
			Assert.Contains("Drink [button]", Commands.Screen());
		}

		// A sleep forced while another is under way leaves that one to wake the animal fully.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ASleepForcedDuringAnotherWakesTheAnimalFully(bool atHome)
		{
			var sleep = player.GetAbility<SleepAbility>();
			StandAt(12, 12);
			if (atHome)
				Act("Sleep", 20);
			else
				sleep.ForcedSleep();
			Engine.RunFrames(20);
			sleep.ForcedSleep();
			Engine.RunFrames(500);
			Assert.Equal(1, Time.timeScale);
			Assert.True(player.cc.enabled && Stat<Satiety>().active);
			Assert.Equal(RigidbodyConstraints.None, player.rb.constraints);
		}

		[Fact]
		public void SleepingAtHomeFadesOutPassesTimeAndRefillsSleepinessAndHealth()
		{
			Assert.Equal("no active button Sleep", Commands.Run("click Sleep"));
			StandAt(12, 12);
			Stat<Sleepinness>().Value = 40;
			Stat<Health>().Value = 50;
			Assert.Null(Act("Sleep", 100));
			var fade = UIController.Instance.fadeScreen;
			Assert.Equal(1, fade.color.a);
			Assert.Equal(0, Time.timeScale);
			var screen = Commands.Screen();
			Assert.DoesNotContain("ControlButtons", screen);
			Assert.Contains("ProgressBarFrame(Clone)", screen);

			Engine.RunFrames(350);
			Assert.Equal(1, Time.timeScale);
			Assert.Equal(0, fade.color.a);
			Assert.InRange(Stat<Sleepinness>().Value, 99, 100);
			Assert.Equal(100, Stat<Health>().Value);
			Assert.True(player.cc.enabled && Stat<Satiety>().active);
		}
	}
}
