using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Rabbits stand at z 6 either side of the player's path, a fly at z 11 and a crate at z 16.
	public class FightingTests : TestWorld
	{
		// From the start into free play.
		public FightingTests()
		{
			IntoGame();
		}

		static void StandAt(float z)
		{
			Player.Instance.transform.position = new Vector3(2, 0, z);
			Engine.RunFrames(2);
		}

		static string Act(string button, int frames = 20)
		{
			var result = Commands.Run("click " + button);
			Engine.RunFrames(frames);
			return result;
		}

		[Fact]
		public void AnAttackInReachTakesHealthShowsTheEnemyBarAndAKillPays()
		{
			StandAt(6);
			// A second press while the first hit is pending starts no new attack.
			Commands.Run("click Attack");
			Act("Attack");
			var screen = Commands.Screen();
			Assert.Contains("Rabbit at (0.5, 0.0, 6.0) health 20/30", screen);
			Assert.Contains("Rabbit at (3.5, 0.0, 6.0) health 20/30", screen);
			Assert.Contains("EnemyHealth", screen);

			Act("Attack");
			Act("Attack");
			screen = Commands.Screen();
			// The hit that kills the first rabbit ends that attack.
			Assert.Contains("Rabbit at (0.5, 0.0, 6.0) health 0/30", screen);
			Assert.Contains("Rabbit at (3.5, 0.0, 6.0) health 10/30", screen);
			Assert.Contains("Money text=\"10\"", screen);
		}

		[Fact]
		public void AnAttackWithNobodyInReachChangesNoHealth()
		{
			Act("Attack");
			var screen = Commands.Screen();
			Assert.Contains("Rabbit at (0.5, 0.0, 6.0) health 30/30", screen);
			Assert.Contains("Rabbit at (3.5, 0.0, 6.0) health 30/30", screen);
			Assert.Contains("Fly at (2.0, 0.0, 11.0) health 1/1", screen);
			Assert.Contains("Player at (2.0, 0.0, 2.0) health 100/100", screen);
			Assert.Contains("Crate whole", screen);
			Assert.DoesNotContain("EnemyHealth", screen);
			Assert.Contains("Money text=\"0\"", screen);
		}

		[Fact]
		public void TheSuperAttackHitsEveryEnemyAroundThenWaitsOutItsCooldown()
		{
			StandAt(6);
			Engine.RunFrames(1000);
			Act("SuperAttack", 5);
			var screen = Commands.Screen();
			Assert.Contains("Rabbit at (0.5, 0.0, 6.0) health 0/30", screen);
			Assert.Contains("Rabbit at (3.5, 0.0, 6.0) health 0/30", screen);
			Assert.Contains("Money text=\"20\"", screen);
			Assert.Equal("button SuperAttack can't be pressed", Commands.Run("click SuperAttack"));
			Engine.RunFrames(1000);
			Assert.Contains("SuperAttack [button]", Commands.Screen());

			// Without the endurance it costs, the button goes.
			Player.Instance.GetAbility<Endurance>().Value = 10;
			Engine.RunFrames(1);
			Assert.DoesNotContain("SuperAttack", Commands.Screen());
		}

		[Fact]
		public void PoisonHurtsOverTimeSpendsVenomAndWearsOff()
		{
			Player.Instance.GetAbility<PoisonAttack>().poisonDuration = 1;
			StandAt(6);
			// Each press spends 15 venom; below 15 the button goes. Poisoning again restarts the
			// timer and does not stack the damage.
			for (int i = 0; i < 6; i++)
				Assert.Null(Commands.Run("click Poison"));
			Assert.Equal(10, Player.Instance.GetAbility<Venom>().Value);
			Assert.Equal("no active button Poison", Commands.Run("click Poison"));
			Engine.RunFrames(20);
			Assert.Contains("Rabbit at (0.5, 0.0, 6.0) health 28/30", Commands.Screen());
			Engine.RunFrames(100);
			var screen = Commands.Screen();
			Assert.Contains("Rabbit at (0.5, 0.0, 6.0) health 25/30", screen);
			Assert.Contains("Rabbit at (3.5, 0.0, 6.0) health 25/30", screen);
		}

		[Fact]
		public void TheTongueTakesOnlySmallPreyAndEatsIt()
		{
			StandAt(6);
			Assert.DoesNotContain("Tongue", Commands.Screen());
			StandAt(9.8f);
			var satiety = Player.Instance.GetAbility<Satiety>();
			satiety.Value = 50;
			var fly = GameObject.Find("Fly").transform;
			// Caught after 0.2 s, the fly goes back with the tongue, halfway to the mouth at z 10.4.
			Assert.Null(Act("Tongue", 15));
			Assert.InRange(fly.position.z, 10.5f, 10.8f);
			Engine.RunFrames(60);
			var screen = Commands.Screen();
			Assert.DoesNotContain("Fly", screen);
			Assert.DoesNotContain("Tongue", screen);
			Assert.Contains("Money text=\"1\"", screen);
			Assert.True(satiety.Value > 50);
		}

		[Fact]
		public void AttackingABreakableBreaksIt()
		{
			StandAt(15);
			Act("Attack");
			Assert.Contains("Crate broken", Commands.Screen());
		}
	}
}
