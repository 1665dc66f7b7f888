using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Fly (speed 8), swim (speed 2), float and crawl (speed 2); a lake 3 deep over (32..48, 32..48)
	// and a wall 6 high across x -3..7 at z -20. The player starts at (2, 0, 2).
	public class FlyingTests : TestWorld
	{
		readonly Player player;

		public FlyingTests()
		{
			IntoGame();
			player = Player.Instance;
		}

		Vector3 P => player.transform.position;

		static void Run(string command, int frames = 0)
		{
			Assert.Null(Commands.Run(command));
			Engine.RunFrames(frames);
		}

		void StandAt(float x, float z, float yaw)
		{
			player.transform.position = new Vector3(x, 0, z);
			player.transform.eulerAngles = new Vector3(0, yaw, 0);
			Engine.RunFrames(2);
		}

		bool Active<T>() where T : Ability => player.GetAbility<T>().active;

		[Fact]
		public void TakeOffLiftsTheAnimalTheAxesFlyItAndLandBringsItDown()
		{
			Run("click TakeOff");
			Run("axis Vertical 1", 50);
			Assert.Contains("Player at (2.0, 8.0, 2.0)", Commands.Screen());
			Run("axis Vertical 0");
			Run("axis Forward 1", 50);
			Assert.InRange(P.z, 7, 9);
			Assert.Equal(8, P.y, 1);
			// High up there is no ground to land on.
			Assert.DoesNotContain("Land", Commands.Screen());
			Run("axis Forward 0");
			Run("axis Vertical -1", 100);
			Assert.InRange(P.y, 0, 0.1f);
			Run("axis Vertical 0");
			Run("click Land", 10);
			Assert.Equal(0, P.y, 2);
			var screen = Commands.Screen();
			Assert.Contains("TakeOff [button]", screen);
			Assert.Contains("LongJump [button]", screen);
			Assert.True(Active<MoveAbility>());
			Assert.False(Active<FlyAbility>());
		}

		// Only the walk is unblocked at the start; flying blocks the long jump and sleep.
		[Fact]
		public void OneMoveIsUnblockedAtATimeAndFlyingBlocksItsAbilities()
		{
			Assert.True(Active<MoveAbility>());
			Assert.False(Active<FlyAbility>() || Active<SwimAbility>() || Active<WallMoveAbility>());
			Run("click TakeOff", 1);
			Assert.False(Active<MoveAbility>());
			Assert.True(Active<FlyAbility>());
			Assert.Contains(player.GetAbility<FlyAbility>(), player.GetAbility<LongJumpAbility>().deactivators);
			Assert.Contains(player.GetAbility<FlyAbility>(), player.GetAbility<SleepAbility>().deactivators);
			Assert.DoesNotContain("LongJump", Commands.Screen());
		}

		[Fact]
		public void LandOnTheGroundIsNoButtonAndChangesNothing()
		{
			Assert.Equal("no active button Land", Commands.Run("click Land"));
			Run("axis Vertical 1", 50);
			Assert.Equal(5, P.z, 1);
			Assert.Equal(0, P.y, 1);
		}

		// Walking in, the walker floats at the surface at 30% speed; diving, it swims under water.
		[Fact]
		public void WalkingIntoTheLakeFloatsTheWalkerAndDivingSwimsUnderWater()
		{
			StandAt(30, 40, 90);
			Assert.DoesNotContain("Dive", Commands.Screen());
			Run("axis Vertical 1", 50);
			Assert.InRange(P.y, 2.8f, 3.2f);
			Assert.InRange(P.x, 32.2f, 32.5f);
			Run("axis Vertical 0", 25);
			Assert.InRange(P.y, 2.8f, 3.2f);
			Run("click Dive");
			Run("axis Vertical -1", 50);
			Assert.Equal(1, P.y, 0);
			Assert.True(Active<SwimAbility>());
			Assert.False(Active<WaterSurfAbility>());
			Run("axis Vertical 0");
			float x = P.x;
			Run("axis Forward 1", 150);
			// Easing in, then 2 a second.
			Assert.InRange(P.x - x, 5, 6);
			Assert.Equal(1, P.y, 0);
		}

		[Fact]
		public void SwimmingOutOfTheWaterTheAnimalWalksAgain()
		{
			StandAt(46, 40, 90);
			Run("click Dive", 2);
			Run("axis Forward 1", 150);
			Assert.True(P.x > 49);
			Assert.True(Active<MoveAbility>());
			Assert.False(Active<SwimAbility>());
			Assert.Equal(0, P.y, 1);
		}

		[Fact]
		public void FlyingOverTheLakeKeepsHalfAUnitAboveTheSurface()
		{
			StandAt(40, 40, 0);
			Run("click TakeOff");
			Run("axis Vertical -1", 50);
			Assert.Equal(3.5f, P.y, 1);
		}

		// Nearly asleep in the air, flight slows to 35%; awake again, it gets its speed back.
		[Fact]
		public void SleepinessSlowsFlightAndWakingRestoresIt()
		{
			var fly = player.GetAbility<FlyAbility>();
			Run("click TakeOff");
			player.GetAbility<Sleepinness>().Value = 0.3f;
			Engine.RunFrames(30);
			Assert.Equal(2.8f, fly.moveSpeed, 2);
			Assert.True(fly.active);
			player.GetAbility<Sleepinness>().Value = 50;
			Engine.RunFrames(30);
			Assert.Equal(8, fly.moveSpeed, 2);
		}

		// Without a fall button, as a bot has, falling off still drops the crawler to the foot.
		[Fact]
		public void ACrawlerWithoutAFallButtonFallsOffToo()
		{
			var wall = player.GetAbility<WallMoveAbility>();
			wall.buttonFall = null;
			StandAt(2, -17, 180);
			Run("click Climb");
			Run("axis Vertical 1", 150);
			Assert.InRange(P.y, 2, 5);
			Run("axis Vertical 0");
			wall.FallOff();
			Engine.RunFrames(100);
			Assert.Equal(0, P.y, 1);
		}

		// At the wall the crawler goes up it; the fall button drops it to the foot.
		[Fact]
		public void AtTheWallTheCrawlerClimbsAndTheFallButtonDropsIt()
		{
			StandAt(2, -17, 180);
			Run("click Climb");
			Run("axis Vertical 1", 150);
			Assert.InRange(P.y, 2, 5);
			Assert.Contains("Fall [button]", Commands.Screen());
			Run("axis Vertical 0");
			Run("click Fall", 100);
			Assert.Equal(0, P.y, 1);
			Assert.InRange(P.z, -19.6f, -19.2f);
			Assert.DoesNotContain("Fall", Commands.Screen());
		}
	}
}
