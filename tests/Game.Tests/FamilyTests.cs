using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Home is at (10, 0, 10); foxes of the player's side stand at z 0.3, x 6, 7.5 and 9; apples lie
	// at (-4, 0, -5) and (-4, 0, -3), a berry bush at (-8, 0, -4). The cub player's ghost is a grown
	// kit too, so the screen shows one "Kit(Clone)" more than the kits born.
	public class FamilyTests : TestWorld
	{
		public FamilyTests()
		{
			IntoGame();
		}

		static ParentAbility Parent => Player.Instance.GetAbility<ParentAbility>();

		// A fox of the pack taken to Home, and the make-child press; the birth takes six seconds.
		static void MakeKits(int frames = 350)
		{
			StandAt(4.5f, 2);
			Commands.Run("click Recruit");
			StandAt(10, 8);
			Assert.Null(Commands.Run("click MakeChild"));
			Engine.RunFrames(frames);
		}

		// The first grown kit taken into the pack: it leaves the grown list, also in the save.
		static void RecruitAGrownKit()
		{
			StandAt(30, 30);
			var kit = Parent.grownChilds[0].child.transform;
			StandAt(kit.position.x + 1, kit.position.z);
			Assert.Null(Commands.Run("click Recruit"));
			Assert.Single(Parent.grownChilds);
			Assert.Equal(1, PlayerPrefs.GetInt("grownChildsCount"));
		}

		// Food from the ground into the mouth, then to the kits at Home.
		static void Feed(float x, float z)
		{
			StandAt(x, z);
			Assert.Null(Commands.Run("click Grab"));
			StandAt(10, 9);
			Assert.Null(Commands.Run("click FeedChild"));
		}

		[Fact]
		public void KitsBornAtHomeGrowUpAfterThreeFeedsAndComeBackAfterARestart()
		{
			MakeKits();
			var screen = Commands.Screen();
			Assert.Equal(2, screen.Split("age Kid size 0.50").Length - 1);
			Assert.DoesNotContain("ally in pack", screen);
			Assert.Contains("Money text=\"50\"", screen);

			Engine.RunFrames(250);
			var satiety = Parent.childs.Select(c => c.GetAbility<Satiety>()).ToList();
			Assert.All(satiety, s => Assert.True(s.Value < s.maxValue));
			// The harmless mistake: with an empty mouth, feeding does nothing and counts for nothing.
			StandAt(10, 9);
			Assert.Null(Commands.Run("click FeedChild"));
			Assert.Equal(0, Player.Instance.GetAbility<FeedChildAbility>().feedTimes);
			Assert.All(satiety, s => Assert.True(s.Value < s.maxValue));
			Feed(-4, -5.5f);
			Assert.All(satiety, s => Assert.Equal(s.maxValue, s.Value));
			Feed(-4, -2.5f);
			Assert.Contains("age Kid", Commands.Screen());
			Feed(-8, -4);
			screen = Commands.Screen();
			Assert.DoesNotContain("age Kid", screen);
			Assert.Equal(3, screen.Split("age Grown size 1.00").Length - 1);

			Restart();
			Assert.Equal(3, Commands.Screen().Split("Kit(Clone) at").Length - 1);
			Assert.Equal(2, Parent.grownChilds.Count);
		}

		[Fact]
		public void WithoutAMateAtHomeNoKitComes()
		{
			StandAt(10, 8, 350);
			Assert.Equal("no active button MakeChild", Commands.Run("click MakeChild"));
			Assert.DoesNotContain("age Kid", Commands.Screen());
		}

		// The birth is one a family: the button stays off until every kit is dead.
		[Fact]
		public void WhenAllKitsDieTheInfoSaysSoAndAnotherBirthCanCome()
		{
			MakeKits();
			var makeChild = Player.Instance.GetAbility<MakeChildAbility>();
			Assert.NotEmpty(makeChild.deactivators);
			foreach (var kit in Parent.childs.ToArray())
				kit.GetAbility<Health>().ApplyDamage(null, "test", 100);
			Assert.Empty(Parent.childs);
			Assert.Empty(makeChild.deactivators);
			Assert.Contains("Info text=\"All your kids starved!\"", Commands.Screen());
		}

		// A grown kit taken into the pack comes back once, as an ally, not also as a grown kit.
		[Fact]
		public void AGrownKitRecruitedIntoThePackLeavesTheGrownList()
		{
			MakeKits();
			Parent.GrowChilds();
			RecruitAGrownKit();

			Restart();
			var screen = Commands.Screen();
			Assert.Equal(3, screen.Split("Kit(Clone) at").Length - 1);
			Assert.Equal(1, screen.Split("ally in pack").Length - 1);
		}

		// A cub is followed by a ghost ally, which goes when the cub grows.
		[Fact]
		public void ACubHasAGhostAllyUntilItGrows()
		{
			Engine.RunFrames(100);
			Assert.Matches(@"Kit\(Clone\) at \(.*\) health 50/50 age Grown size 1.00 ally\n", Commands.Screen());
			Player.Instance.GetAbility<AgeAbility>().Grow();
			Engine.RunFrames(2);
			Assert.DoesNotContain("Kit", Commands.Screen());
		}

		// The grown kits are named to who listens, go their own way, and one of them can be the mate of
		// the next birth.
		[Fact]
		public void GrownKitsAreNamedGoTheirWayAndLetAnotherBirthCome()
		{
			MakeKits();
			var kits = Parent.childs.ToList();
			System.Collections.Generic.List<ChildAbility> named = null;
			Parent.ChildsGrown += (parent, grown) => named = grown;
			Parent.GrowChilds();
			Assert.Equal(kits, named);
			Assert.All(kits, k => Assert.True(k.GetAbility<PeacefulAbility>().active));
			StandAt(30, 30);
			var kit = kits[0].transform;
			StandAt(kit.position.x + 1, kit.position.z);
			Assert.Null(Commands.Run("click Recruit"));
			StandAt(30, 30);
			StandAt(10, 8);
			Assert.Null(Commands.Run("click MakeChild"));
		}

		// Saved grown kits come back grown and leave the list once recruited; saved young ones come
		// back as allies.
		[Fact]
		public void SavedKitsComeBack()
		{
			MakeKits();
			Parent.GrowChilds();
			Restart();
			RecruitAGrownKit();

			PlayerPrefs.SetInt("childsCount", 1);
			Restart();
			Assert.Equal(2, Player.Instance.GetAbility<GetAllysAbility>().allies.Count);
		}

		// A fox of the pack that can make no child stays in it while another is the mate.
		[Fact]
		public void AnAllyThatCannotMateStaysInThePackThroughABirth()
		{
			var pack = Player.Instance.GetAbility<GetAllysAbility>();
			pack.level = 1;
			StandAt(7.5f, 2);
			Commands.Run("click Recruit");
			Commands.Run("click Recruit");
			var mated = pack.allies[0];
			mated.iFuckedWithYou = true;
			StandAt(10, 8);
			Assert.Null(Commands.Run("click MakeChild"));
			Engine.RunFrames(350);
			Assert.Equal(new[] { mated }, pack.allies);
			Assert.Equal(1, PlayerPrefs.GetInt("alliesCount"));
		}

		// Laid eggs hatch into the kits after their timer.
		[Fact]
		public void EggsHatchIntoKits()
		{
			var makeChild = Player.Instance.GetAbility<MakeChildAbility>();
			makeChild.useEggs = true;
			makeChild.eggGrowTimer = 2;
			MakeKits(320);
			Assert.Equal(2, makeChild.eggs.Count);
			Assert.DoesNotContain("age Kid", Commands.Screen());
			Engine.RunFrames(200);
			Assert.Empty(makeChild.eggs);
			Assert.Equal(2, Commands.Screen().Split("age Kid").Length - 1);
		}
	}
}
