using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Three foxes of the player's side stand at z 0.3, x 6, 7.5 and 9.
	public class PackTests : TestWorld
	{
		// From the start into free play.
		public PackTests()
		{
			IntoGame();
		}

		static GetAllysAbility Pack => Player.Instance.GetAbility<GetAllysAbility>();

		[Fact]
		public void ARecruitedFoxFollowsThePlayerAndComesBackAfterARestart()
		{
			// Only the fox at x 6 is in reach.
			StandAt(4.5f, 2);
			Assert.Null(Commands.Run("click Recruit"));
			var screen = Commands.Screen();
			Assert.Contains("ally in pack", screen);
			Assert.Contains("Info text=\"You've got a new animal in your group!\"", screen);
			var fox = Pack.allies[0].transform.parent;

			StandAt(6, 10, 400);
			Assert.InRange(Vector3.Distance(fox.position, Player.Instance.transform.position), 0, 4);

			Restart();
			Assert.Single(Pack.allies);
			Assert.Contains("Fox(Clone) at", Commands.Screen());
			Assert.Contains("ally in pack", Commands.Screen());
		}

		[Fact]
		public void WithNobodyInReachThereIsNothingToRecruit()
		{
			Assert.Equal("no active button Recruit", Commands.Run("click Recruit"));
			var screen = Commands.Screen();
			Assert.DoesNotContain("ally in pack", screen);
			Assert.DoesNotContain("InfoPanel", screen);
			Assert.Empty(Pack.allies);
		}

		// The group holds level * alliesPerLevel + 1; the next press asks for an upgrade.
		[Fact]
		public void TheGroupNeverGrowsPastItsSize()
		{
			Pack.level = 1;
			StandAt(7.5f, 2);
			for (int i = 0; i < 3; i++)
				Commands.Run("click Recruit");
			Assert.Equal(2, Pack.allies.Count);
			Assert.Contains("Info text=\"Upgrade your group ability in shop to get more animals!\"", Commands.Screen());
			Assert.Equal(2, PlayerPrefs.GetInt("alliesCount"));
		}

		[Fact]
		public void AnAllyBitesTheWolfThatGoesForThePlayer()
		{
			StandAt(4.5f, 2);
			Commands.Run("click Recruit");
			var fox = Pack.allies[0].transform.parent;
			// An aggressive bot of the living world: the first is the wolf.
			var wolfPrefab = BotManager.Instance.botAreas.SelectMany(a => a.botsPrefabs).First(b => b.GetAbility<AgressiveAbility>() != null);
			var wolf = Object.Instantiate(wolfPrefab, new Vector3(6, 0, -6), Quaternion.identity).GetAbility<Health>();
			var bitten = false;
			wolf.Damaged += (source, health, message) => bitten |= ((Component)source).transform.IsChildOf(fox);
			Engine.RunFrames(400);
			Assert.True(bitten);
			// Its enemy dead, the ally follows the player again.
			wolf.ApplyDamage(Player.Instance, "test", 1000);
			StandAt(-4, 2, 300);
			Assert.InRange(Vector3.Distance(fox.position, Player.Instance.transform.position), 0, 4);
		}

		[Fact]
		public void ADeadAllyLeavesTheGroupAndTheSave()
		{
			StandAt(4.5f, 2);
			Commands.Run("click Recruit");
			Pack.allies[0].GetAbility<Health>().ApplyDamage(null, "test", 100);
			Assert.Empty(Pack.allies);
			Assert.Equal(0, PlayerPrefs.GetInt("alliesCount"));
			Assert.DoesNotContain("ally in pack", Commands.Screen());
			Restart();
			Assert.Empty(Pack.allies);
		}

		[Fact]
		public void SpawnedAlliesStopAtThePacksSize()
		{
			var sizeOfPack = Player.Instance.GetAbility<SizeOfPackAbility>();
			sizeOfPack.additionalAllies = 1;
			var bar = Player.Instance.GetAbility<SpawnAllies>();
			bar.Value = bar.maxValue;
			Engine.RunFrames(1);
			Assert.Null(Commands.Run("click SpawnAllies"));
			// The ally comes after ten seconds on the spawner.
			Engine.RunFrames(510);
			Assert.Contains("Fox(Clone) at (2.0, 0.0, 2.0) health 50/50 ally", Commands.Screen());
			Assert.Equal(1, sizeOfPack.spawned);
			bar.Value = bar.maxValue;
			Engine.RunFrames(2);
			Assert.Equal("no active button SpawnAllies", Commands.Run("click SpawnAllies"));
		}

		// In the survival variant a dead ally frees one place in the pack.
		[Fact]
		public void InTheSurvivalVariantADeadAllyFreesOnePlace()
		{
			System.Environment.SetEnvironmentVariable("ANGRY_ANIMAL", "1");
			try { Restart(); }
			finally { System.Environment.SetEnvironmentVariable("ANGRY_ANIMAL", null); }
			var sizeOfPack = Player.Instance.GetAbility<SizeOfPackAbility>();
			sizeOfPack.spawned = 3;
			StandAt(4.5f, 2);
			Commands.Run("click Recruit");
			Pack.allies[0].GetAbility<Health>().ApplyDamage(null, "test", 100);
			Assert.Equal(2, sizeOfPack.spawned);
		}
	}
}
