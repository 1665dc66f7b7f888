using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The player stands at (2, 0, 2) turned to -z, where nothing is in the way.
	public class MovingTests : TestWorld
	{
		public MovingTests()
		{
			IntoGame();
			Player.Instance.transform.eulerAngles = new Vector3(0, 180, 0);
			Engine.RunFrames(100);
		}

		static Endurance Endurance => Player.Instance.GetAbility<Endurance>();
		static float Z => Player.Instance.transform.position.z;
		static float Y => Player.Instance.transform.position.y;

		static void Frames(string command, int frames)
		{
			Assert.Null(Commands.Run(command));
			Engine.RunFrames(frames);
		}

		[Fact]
		public void TheAnimalWalksSprintsWhileTheButtonIsHeldAndTheCameraFollows()
		{
			Frames("axis Vertical 1", 50);
			var screen = Commands.Screen();
			Assert.Contains("Player at (2.0, 0.0, -1.0)", screen);
			Frames("pointer 1700 200 down", 50);
			Assert.Contains("Player at (2.0, 0.0, -7.0)", Commands.Screen());
			Assert.Equal(90, Endurance.Value, 0);
			Frames("pointer 1700 200 up", 50);
			Frames("axis Vertical 0", 100);
			screen = Commands.Screen();
			Assert.Contains("Player at (2.0, 0.0, -10.0)", screen);
			Assert.Contains("camera at (2.0, 3.0, -4.0) facing 180", screen);
			// Standing refills the endurance that the sprint took.
			Assert.Equal(100, Endurance.Value, 0);
		}

		[Theory]
		[InlineData(0, -1, 2.9f, 180)]    // backward at 30%
		[InlineData(1, 0, 2.0f, 270)]     // turning on the spot, 90° a second
		public void TheJoystickBacksSlowlyAndTurnsTheAnimal(float horizontal, float vertical, float z, float yaw)
		{
			Commands.Run("axis Horizontal " + horizontal);
			Frames("axis Vertical " + vertical, 50);
			Assert.Equal(z, Z, 1);
			Assert.Equal(yaw, Player.Instance.transform.eulerAngles.y, 0);
		}

		[Fact]
		public void SprintLocksItsButtonWhenEnduranceIsLowAndThenGivesNoSpeed()
		{
			Endurance.Value = 5;
			Engine.RunFrames(1);
			Assert.Contains("Sprint [button, not pressable]", Commands.Screen());
			Commands.Run("axis Vertical 1");
			Frames("pointer 1700 200 down", 50);
			// A press switches it on for one frame only.
			Assert.Equal(-1, Z, 0);
			Assert.Equal(5, Endurance.Value, 0);
		}

		[Fact]
		public void ALongJumpLiftsTheAnimalBringsItDownAndSpendsEndurance()
		{
			// Walking on, endurance doesn't come back.
			Frames("axis Vertical 1", 1);
			Frames("click LongJump", 25);
			Assert.True(Y > 1.4f);
			Assert.DoesNotContain("LongJump", Commands.Screen());
			Engine.RunFrames(40);
			Assert.Equal(0, Y, 1);
			Assert.InRange(Z, -5.5f, -4.5f);
			Assert.Contains("LongJump [button]", Commands.Screen());
			// About 1.15 s of flight at 30 a second.
			Assert.InRange(Endurance.Value, 63, 68);
		}

		// While something else blocks the long jump, a press neither moves the animal nor leaves a
		// jump to start when that lets go; one ended in the air gives back gravity and collisions.
		[Fact]
		public void ABlockedLongJumpStartsNothingAndOneEndedInTheAirCollidesAgain()
		{
			var player = Player.Instance;
			var jump = player.GetAbility<LongJumpAbility>();
			jump.AddDeactivator(player);
			jump.Act();
			Assert.True(player.useGravity && player.cc.detectCollisions);
			jump.RemoveDeactivator(player);
			Engine.RunFrames(10);
			Assert.Equal(0, Y, 2);
			Assert.Equal(2, Z, 2);

			Endurance.Value = 3;
			Frames("click LongJump", 40);
			Assert.Equal(0, Y, 1);
			Assert.True(player.useGravity && player.cc.detectCollisions);
		}

		// Brushing past a rabbit, the walk goes on and keeps no pile of contacts.
		[Fact]
		public void WalkingPastAnAnimalKeepsNoContacts()
		{
			StandAt(1.5f, 4);
			Player.Instance.transform.eulerAngles = Vector3.zero;
			Frames("axis Vertical 1", 100);
			Assert.True(Z > 8);
			var contacts = typeof(MoveAbility).GetField("animalsContacts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			Assert.True(((System.Collections.IList)contacts.GetValue(Player.Instance.GetAbility<MoveAbility>())).Count <= 1);
		}

		[Fact]
		public void APlainJumpPushesTheAnimalUpAndForwardAndSpendsEndurance()
		{
			Frames("click Jump", 10);
			Assert.True(Y > 0.5f);
			// 10 spent, and 0.2 s of standing's refill.
			Assert.Equal(92, Endurance.Value, 0);
			Engine.RunFrames(200);
			Assert.Equal(0, Y, 1);
			// About its length of 3 forward, and still.
			Assert.InRange(Z, -1.5f, -0.5f);
			Engine.RunFrames(50);
			Assert.InRange(Z, -1.5f, -0.5f);
		}

		[Theory]
		[InlineData(0.5f, false)]   // less than one tick's fatigue (30 × 0.02): no jump
		[InlineData(3f, true)]      // runs out in the air: a hop, and down again
		public void WithTooLittleEnduranceThereIsNoJumpOrOnlyAHop(float endurance, bool hops)
		{
			Commands.Run("axis Vertical 1");
			Endurance.Value = endurance;
			Assert.Null(Commands.Run("click LongJump"));
			float top = 0;
			for (int i = 0; i < 40; i++)
			{
				Engine.RunFrames(1);
				top = Mathf.Max(top, Y);
			}
			Assert.Equal(hops, top > 0.3f);
			Assert.Equal(0, Y, 1);
			Assert.Contains("LongJump [button]", Commands.Screen());
		}

		[Fact]
		public void HowlRefillsEnduranceHoldsTheAnimalAndWaitsOutItsCooldown()
		{
			// Unlocked, as buying its shop tab does.
			var howl = Player.Instance.GetAbility<HowlAbility>();
			foreach (var locker in howl.deactivators.ToArray())
				howl.RemoveDeactivator(locker);
			Endurance.Value = 10;
			Commands.Run("axis Vertical 1");
			Frames("click Howl", 100);
			Assert.Equal(100, Endurance.Value, 0);
			Assert.Equal(2, Z, 1);
			Assert.Equal("button Howl can't be pressed", Commands.Run("click Howl"));
			Engine.RunFrames(100);
			Assert.Equal(-1, Z, 0);
			Engine.RunFrames(3000);
			Assert.Null(Commands.Run("click Howl"));
		}

		[Fact]
		public void TheForwardAndBackButtonsDriveTheForwardAxisWhileHeld()
		{
			Frames("pointer 160 400 down", 1);
			Assert.Equal(1, Player.Instance.Joystick.z);
			Frames("pointer 160 200 move", 1);
			Assert.Equal(-1, Player.Instance.Joystick.z);
			Frames("pointer 160 200 up", 1);
			Assert.Equal(0, Player.Instance.Joystick.z);
		}

		[Fact]
		public void DraggingOnTheCameraAreaTurnsTheRigAndWalkingTurnsItBack()
		{
			var rig = Player.Instance.transform.Find("CamRigX");
			Frames("pointer 1400 500 down", 1);
			Frames("pointer 1500 500 move", 2);
			Frames("pointer 1500 500 up", 1);
			Assert.Equal(340, rig.localEulerAngles.y, 0);
			Frames("axis Vertical 1", 100);
			Assert.Equal(0, Mathf.DeltaAngle(0, rig.localEulerAngles.y), 0);
		}
	}
}
