using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Apples at (-4, 0, -3) and (-4, 0, -5), a boar at (-13.5, 0, -4), Home at (10, 0, 10) taking
	// food within 5 of it. The mouth is 0.6 ahead of the player and 0.7 up.
	public class CarryTests : TestWorld
	{
		// From the start into free play.
		public CarryTests()
		{
			IntoGame();
		}

		static void StandAt(float x, float z, float yaw)
		{
			Player.Instance.transform.position = new Vector3(x, 0, z);
			Player.Instance.transform.eulerAngles = new Vector3(0, yaw, 0);
			Engine.RunFrames(2);
		}

		static string Grab()
		{
			var result = Commands.Run("click Grab");
			Engine.RunFrames(2);
			return result;
		}

		[Fact]
		public void FoodGrabbedMovesWithTheAnimalBlocksTheBiteAndCountsWhenDroppedAtHome()
		{
			StandAt(-4, -2.5f, 180);
			Assert.Null(Grab());
			var screen = Commands.Screen();
			Assert.Contains("Apple food eaten 0.00 at (-4.0, 0.7, -3.1)", screen);
			Assert.Contains("Grab [button]", screen);
			Assert.DoesNotContain("Attack [button]", screen);

			StandAt(1, 0, 180);
			Assert.Contains("Apple food eaten 0.00 at (1.0, 0.7, -0.6)", Commands.Screen());
			StandAt(10, 10, 180);
			Assert.Null(Grab());
			screen = Commands.Screen();
			Assert.Contains("Apple food eaten 0.00 at (10.0, 0.0, 9.4)", screen);
			Assert.Contains("Home with 1 food brought", screen);
			Assert.Contains("Attack [button]", screen);

			// Taking it up again takes it out of the home.
			Assert.Null(Grab());
			Assert.Contains("Home with 0 food brought", Commands.Screen());
		}

		// Only the distance on the ground counts, up to the radius.
		[Theory]
		[InlineData(4.5f, 1)]
		[InlineData(4.3f, 0)]
		public void FoodCountsOnlyWhenDroppedWithinHomesRadius(float z, int brought)
		{
			StandAt(-4, -2.5f, 180);
			Grab();
			StandAt(10, z, 0);
			Grab();
			Assert.Contains("Home with " + brought + " food brought", Commands.Screen());
		}

		// A solid food is a trigger only while it is carried.
		[Fact]
		public void FoodDroppedIsSolidAgain()
		{
			var apple = System.Array.Find(Object.FindObjectsOfType<Food>(), f => f.transform.position.z == -3).GetComponent<BoxCollider>();
			apple.isTrigger = false;
			StandAt(-4, -2.5f, 180);
			Grab();
			Assert.True(apple.isTrigger);
			Grab();
			Assert.False(apple.isTrigger);
		}

		[Fact]
		public void GrabbingWithNothingInReachCarriesNothing()
		{
			StandAt(0, 0, 180);
			Assert.Equal("no active button Grab", Grab());
			var screen = Commands.Screen();
			Assert.Contains("Apple food eaten 0.00 at (-4.0, 0.0, -3.0)", screen);
			Assert.Contains("Apple food eaten 0.00 at (-4.0, 0.0, -5.0)", screen);
			Assert.Contains("Attack [button]", screen);
			Assert.Null(Player.Instance.GetAbility<GrabAbility>().foodInMouth);
		}

		// A living animal is no load; its corpse is carried home like any food.
		[Fact]
		public void ACorpseIsCarriedHomeButNotALivingAnimal()
		{
			StandAt(-12, -4, 270);
			Assert.DoesNotContain("Grab", Commands.Screen());
			StandAt(0, 0, 270);
			GameObject.Find("Boar").GetComponent<Bot>().GetAbility<Health>().ApplyDamage(null, "bite", 20);
			Engine.RunFrames(2);
			StandAt(-12, -4, 270);
			Assert.Null(Grab());
			StandAt(8, 10, 270);
			Assert.Contains("Boar at (7.4, 0.7, 10.0) health 0/20", Commands.Screen());
			Assert.Null(Grab());
			var screen = Commands.Screen();
			Assert.Contains("Boar at (7.4, 0.0, 10.0) health 0/20", screen);
			Assert.Contains("Home with 1 food brought", screen);
		}

		// Eaten food leaves the mouth, which frees the bite, and leaves the home's count.
		[Fact]
		public void EatenFoodLeavesTheMouthAndTheHome()
		{
			StandAt(-4, -2.5f, 180);
			Grab();
			Commands.Run("click Eat");
			Engine.RunFrames(40);
			var screen = Commands.Screen();
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "Apple food"));
			Assert.DoesNotContain("Grab [button", screen);
			Assert.Contains("Attack [button]", screen);

			StandAt(-4, -4.5f, 180);
			Grab();
			StandAt(10, 10, 180);
			Grab();
			Assert.Contains("Home with 1 food brought", Commands.Screen());
			Commands.Run("click Eat");
			Engine.RunFrames(40);
			Assert.Contains("Home with 0 food brought", Commands.Screen());
		}
	}
}
