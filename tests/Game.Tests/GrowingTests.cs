/*
 * Covers how experience raises the level and how the level sets the age, size, multipliers and XP
 * bar. Each test enters free play, waits a second of frames and keeps the player and its UserInfo.
 * Tests either spawn XP items for the player to pick up or set xp and level directly. Setting xp
 * levels up at once, without frames, and surplus xp is dropped.
 */
using Animals.Abilities;
using GameCore;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Levels: 0 Cub (3 xp to the next), 1 no age (4), 2 Young (5), 3 Adult (6); modifiers 1, 1.1, 1.2, 1.3.
	public class GrowingTests : TestWorld
	{
		readonly Player player;
		readonly UserInfo user;

		// From the start into free play, past the first second of the scene.
		public GrowingTests()
		{
			IntoGame();
			Engine.RunFrames(60);
			player = Player.Instance;
			user = player.GetUserInfo();
		}

		AgeAbility Age => player.GetAbility<AgeAbility>();
		/// <summary>
		/// The fill's full width is 300, so it reads the xp share of the current level: 2 of 3 at
		/// level 0 gives 200, 1 of 5 at level 2 gives 60.
		/// </summary>
		float BarWidth => GameObject.Find("XPBar").transform.Find("Fill").GetComponent<RectTransform>().sizeDelta.x;

		[Fact]
		public void XpItemsArePickedUpAndThePlayerLevelsUpAndGrows()
		{
			Assert.Contains("Player at (2.0, 0.0, 2.0) health 100/100", Commands.Screen());
			Assert.Contains("age Cub size 1.00", Commands.Screen());
			// Seven items are 3 xp to leave level 0 and 4 to leave level 1, ending at level 2 with
			// 0 xp.
			XPSpawnController.Instance.Spawn(7);
			Engine.RunFrames(30);
			Assert.Equal(7, Object.FindObjectsOfType<XPItem>().Length);
			Engine.RunFrames(200);

			Assert.Empty(Object.FindObjectsOfType<XPItem>());
			Assert.Equal(2, user.level.Value);
			Assert.Equal(0, user.xp.Value);
			var screen = Commands.Screen();
			Assert.Contains("age Young size 1.25", screen);
			// The label shows the level plus one: level 2 reads "Level 3".
			Assert.Contains("Level text=\"Level 3\"", screen);
			Assert.Contains("Message(Clone) text=\"Level up!\"", screen);
			Assert.Contains("Health +10\nEndurance +10\nHunger +10\nSpeed +10\nAttack +10", screen);
			Assert.Equal(0, BarWidth, 1);
			Assert.Equal(1.2f, player.GetAbility<AttackAbility>().damageMultiplier, 3);
			Assert.Equal(1.2f, player.GetAbility<Health>().maxValueMultiplier, 3);
			// Level 2's modifier is 1.2, so base health 100 becomes 120.
			Assert.Equal(120, player.GetAbility<Health>().maxValue, 3);
			Assert.Equal(1.2f, player.GetAbility<MoveAbility>().speedMultiplier, 3);
		}

		[Fact]
		public void ItemsFarFromThePlayerWaitUntilItComesBack()
		{
			XPSpawnController.Instance.Spawn(2);
			// At z -3 the player is too far from the items to draw them in.
			player.transform.position = new Vector3(2, 0, -3);
			Engine.RunFrames(200);
			Assert.Equal(2, Object.FindObjectsOfType<XPItem>().Length);
			Assert.Equal(0, user.xp.Value);

			player.transform.position = new Vector3(2, 0, 2);
			Engine.RunFrames(30);
			Assert.Equal(2, user.xp.Value);
			Assert.Empty(Object.FindObjectsOfType<XPItem>());
		}

		[Fact]
		public void EnoughXpRaisesTheLevelDropsTheSurplusAndTheBarFollows()
		{
			user.xp.Value = 2;
			Engine.RunFrames(200);
			Assert.Equal(0, user.level.Value);
			Assert.Equal(200, BarWidth, 0);

			user.xp.Value = 3;
			Assert.Equal(1, user.level.Value);
			Assert.Equal(0, user.xp.Value);
			// At level 1, 4 xp are needed, so 6 raises it to level 2 and the other 2 are dropped.
			user.xp.Value = 6;
			Assert.Equal(2, user.level.Value);
			Assert.Equal(0, user.xp.Value);
			user.xp.Value = 1;
			Engine.RunFrames(200);
			Assert.Equal(60, BarWidth, 0);
			Assert.Contains("Level text=\"Level 3\"", Commands.Screen());
		}

		[Fact]
		public void GrowingPastTheLastAgeChangesNothing()
		{
			user.level.Value = 3;
			Assert.Equal("Adult", Age.currentAge.name);
			Assert.Equal(1.5f, player.transform.localScale.x);

			// Past the last preset, the last one's threshold holds on.
			user.xp.Value = 6;
			user.xp.Value = 6;
			// Each set to 6 meets the last threshold once: level 3 goes to 4, then to 5.
			Assert.Equal(5, user.level.Value);
			Assert.Equal("Adult", Age.currentAge.name);
			Assert.Equal(1.5f, player.transform.localScale.x);
			Engine.RunFrames(5);
			Assert.Contains("age Adult size 1.50", Commands.Screen());
			Assert.Contains("Level text=\"Level 6\"", Commands.Screen());
		}

		// Past the last preset, each level adds the last step (0.1) again.
		[Fact]
		public void PastTheLastPresetEachLevelAddsTheLastStep()
		{
			user.level.Value = 5;
			// The modifier at level 5 is 1.3 + 0.1 + 0.1 = 1.5, so health is 150.
			Assert.Equal(1.5f, player.GetAbility<AttackAbility>().damageMultiplier, 3);
			Assert.Equal(150, player.GetAbility<Health>().maxValue, 3);
		}

		[Fact]
		public void AnAgeSwitchesAbilitiesOffAndTheNextAgeBackOn()
		{
			var sleep = player.GetAbility<SleepAbility>();
			GamePrefabs.Prefabs.playerAges[1].AbilitiesTypesToDeactivate.Add("SleepAbility");
			GamePrefabs.Prefabs.playerAges[2].AbilitiesTypesToDeactivate.Add("SleepAbility");

			user.level.Value = 2;
			// The age ability itself is what switches sleep off.
			Assert.Contains<Object>(Age, sleep.deactivators);
			// Both ages list it: it stays off.
			user.level.Value = 3;
			Assert.Contains<Object>(Age, sleep.deactivators);
			// Growing on from the last age starts again from the first, which lists nothing.
			Age.Grow();
			Assert.Equal("Cub", Age.currentAge.name);
			Assert.Equal(1f, player.transform.localScale.x);
			Assert.Empty(sleep.deactivators);
		}

		[Fact]
		public void TheAgeALevelGaveIsKeptAtTheNextStart()
		{
			user.level.Value = 2;
			// The age comes back from the saved level after a restart.
			Restart();
			Assert.Contains("age Young size 1.25", Commands.Screen());
		}
	}
}
