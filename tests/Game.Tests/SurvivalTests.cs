/*
 * Checks the player's survival stats and death in free play, and a bot's death, by stepping frames
 * and reading stat values and the screen text. The constructor enters the game once for each test
 * and keeps the player, and Stat fetches one of its abilities by type. Five hundred frames count
 * as ten seconds, which gives the rates the expected numbers come from.
 */
using Host;
using UnityEngine;
using Xunit;
using State = GameManager.GameState;

namespace Game.Tests
{
	public class SurvivalTests : TestWorld
	{
		readonly Player player;

		// From the start into free play.
		public SurvivalTests()
		{
			IntoGame();
			player = Player.Instance;
		}

		T Stat<T>() where T : Ability => player.GetAbility<T>();

		[Fact]
		public void StatsFallUntilThePlayerDiesAndResurrectBringsItBack()
		{
			var health = Stat<Health>();
			Engine.RunFrames(500);
			// In 10 s satiety falls from 100 to 90 and water to 85, 1 and 1.5 per second, and the
			// bar fills to 90/100 = 0.9.
			Assert.Equal(90, Stat<Satiety>().Value, 0);
			Assert.Equal(85, Stat<WaterStat>().Value, 0);
			Assert.Equal(0.9f, Stat<Satiety>().statBar.fillAmount, 2);
			Assert.Contains("Player at (2.0, 0.0, 2.0) health 100/100", Commands.Screen());

			// Nearly starved and parched, with little health left.
			Stat<Satiety>().Value = 1;
			Stat<WaterStat>().Value = 1;
			health.Value = 10;
			Engine.RunFrames(300);
			// Six seconds later the player is still alive.
			Assert.Equal(State.Game, GameManager.Instance.state);
			Engine.RunFrames(300);
			var screen = Commands.Screen();
			Assert.Contains("health 0/100", screen);
			Assert.Contains("LosePanel", screen);
			Assert.DoesNotContain("GamePanel", screen);
			// On losing, game time stops.
			Assert.Equal(0, Time.timeScale);
			// Damage to the dead player changes nothing.
			Assert.False(health.ApplyDamage(null, "bite", 10));
			Assert.Equal(State.Lose, GameManager.Instance.state);

			Assert.Null(Commands.Run("click Resurrect"));
			Engine.RunFrames(1);
			Assert.Equal(State.Game, GameManager.Instance.state);
			Assert.Equal(1, Time.timeScale);
			// The controller is re-enabled and the stats run again.
			Assert.True(player.cc.enabled);
			Assert.True(Stat<Satiety>().active && Stat<Sleepinness>().active);
			Assert.Contains("Player at (2.0, 0.0, 2.0) health 100/100", Commands.Screen());
		}

		// Ten seconds from half health: regeneration heals 0.5 a second while fed, thirst takes
		// 0.3 and starving 1 a second.
		[Theory]
		[InlineData(false, false, 5)]
		[InlineData(false, true, 2)]
		[InlineData(true, false, -10)]
		public void HealthComesBackOnlyWhileFedAndEmptyStatsTakeIt(bool starving, bool thirsty, float change)
		{
			var health = Stat<Health>();
			health.Value = 50;
			if (starving) Stat<Satiety>().Value = 0;
			if (thirsty) Stat<WaterStat>().Value = 0;
			Engine.RunFrames(500);
			// Over 10 s: fed, health gains 0.5×10 = 5; thirsty, it gains 5 − 0.3×10 = 2; starving,
			// it loses 1×10 with no regeneration; a margin of 1.2 is allowed.
			Assert.InRange(health.Value - 50, change - 1.2f, change + 1.2f);
		}

		[Fact]
		public void LowSleepinessForcesASleepThatRestoresHealth()
		{
			var health = Stat<Health>();
			var sleepiness = Stat<Sleepinness>();
			health.Value = 40;
			sleepiness.Value = 0.4f;
			Engine.RunFrames(100);
			// Sleepiness of 0.4 forces a sleep within two seconds, which stops time and pauses
			// satiety.
			Assert.Equal(0, Time.timeScale);
			Assert.False(Stat<Satiety>().active);
			Assert.Contains("ProgressBarFrame(Clone)", Commands.Screen());

			Engine.RunFrames(300);
			Assert.Equal(1, Time.timeScale);
			Assert.True(Stat<Satiety>().active);
			Assert.Equal(100, health.Value);
			// By the end of the sleep, health is full and sleepiness is back to about 30.
			Assert.InRange(sleepiness.Value, 29.5f, 30.5f);
		}

		[Fact]
		public void ADeadBotIsACorpseUntilItsDelayAndTakesNoMoreDamage()
		{
			var deer = GameObject.Find("Deer").GetComponent<Bot>();
			var health = deer.GetAbility<Health>();
			int deaths = 0;
			health.Death += (h, source) => deaths++;
			// It starves: satiety 5 is gone in 5 s, then health 10 in 10 s.
			Engine.RunFrames(1000);
			Assert.Equal(1, deaths);
			Assert.Contains("Deer at (-20.0, 0.0, -20.0) health 0/10", Commands.Screen());
			// The corpse's collider turns into a trigger.
			Assert.True(deer.GetComponent<CapsuleCollider>().isTrigger);

			// Hitting the corpse neither kills it again nor puts off its removal.
			Assert.False(health.ApplyDamage(player, "bite", 5));
			Assert.Equal(1, deaths);
			Engine.RunFrames(5500);
			Assert.Contains("Deer", Commands.Screen());
			Engine.RunFrames(400);
			// The deer is still listed after 5500 frames and gone 400 frames later, even though it
			// was hit after dying.
			Assert.DoesNotContain("Deer", Commands.Screen());
		}
	}
}
