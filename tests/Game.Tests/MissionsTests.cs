/*
 * Tests the mission tasks by driving the game through Commands clicks and Engine frames, then
 * checking the screen text and the Mission state. Each test starts with the player named and in
 * Missions mode. StandAt moves the player, Act presses buttons, Finish completes tasks directly,
 * and Shows checks the screen. Finish lets the later tests reach any task without playing it.
 * Current is read again on every use, so after a task completes it already names the next one.
 */
using System.Collections.Generic;
using Animals.Missions;
using Animals.Missions.Tasks;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Tasks: explore, eat some food (2), eat meat, bring food home, kill a rabbit, raise a family,
	// each paying 20 money and 7 XP; then drawn: eat plants (3), bring meat home, and from level 2
	// kill a wolf. Apples at (-4, 0, -5) and (-4, 0, -3), a berry bush at (-8, 0, -4), a boar at
	// (-13.5, 0, -4), rabbits at z 6, the fly at (2, 0, 11), Home at (10, 0, 10).
	public class MissionsTests : TestWorld
	{
		public MissionsTests()
		{
			// The first frames bring up the name prompt; the two Next clicks afterwards get past
			// the screens shown on entering Missions mode.
			Engine.RunFrames(10);
			Commands.Run("type NicknameInput Bobby");
			Commands.Run("click OK");
			Engine.RunFrames(2);
			Restart("Missions");
			Commands.Run("click Next");
			Commands.Run("click Next");
		}

		static Task Current => Mission.Instance.currentTask;

		static void StandAt(float x, float z, float yaw = 0)
		{
			// The player is moved directly, and the two frames let per-frame checks such as
			// ExploreArea's target test see the new position before anything is asserted.
			Player.Instance.transform.position = new Vector3(x, 0, z);
			Player.Instance.transform.eulerAngles = new Vector3(0, yaw, 0);
			Engine.RunFrames(2);
		}

		static void Act(string button, int frames, int times = 1)
		{
			for (int i = 0; i < times; i++)
			{
				// Commands.Run returns null on success and a message otherwise, so a rejected
				// click fails the test here.
				Assert.Null(Commands.Run("click " + button));
				Engine.RunFrames(frames);
			}
		}

		// The current task done at once.
		static void Finish(int count = 1)
		{
			for (int i = 0; i < count; i++)
			{
				// Raising progress to the needed amount before AddProgress completes the task with
				// one call, whatever its size.
				Current.currentProgress = Current.neededProgress;
				Current.AddProgress();
			}
		}

		static void Shows(params string[] lines)
		{
			// The screen is read once and each line is matched as a substring, so a line may be a
			// prefix such as the task name alone.
			var screen = Commands.Screen();
			foreach (var line in lines)
				Assert.Contains(line, screen);
		}

		[Fact]
		public void EachTaskAdvancesByWhatItAsksAndTheLastPaysAndDrawsTheNext()
		{
			Shows("MissionInfo text=\"Explore the area\"");
			var target = ((ExploreArea)Current).target.position;
			StandAt(target.x, target.z);
			Shows("MissionInfo text=\"Eat some food\n0/2\"");
			StandAt(-4, -4);
			Act("Eat", 40);
			Shows("MissionInfo text=\"Eat some food\n1/2\"");
			Act("Eat", 40);
			Shows("MissionInfo text=\"Eat meat\"", "Money text=\"2\"");
			StandAt(-12.3f, -4, 270);
			Act("Attack", 20, 3);
			Act("Eat", 100);
			Shows("MissionInfo text=\"Bring food home\"");
			StandAt(-8, -3, 180);
			Act("Grab", 2);
			StandAt(10, 10, 180);
			Act("Grab", 2);
			Shows("MissionInfo text=\"Kill a rabbit\"");
			StandAt(2, 6);
			Act("Attack", 20, 3);
			Shows("MissionInfo text=\"Raise a family\"", "Money text=\"23\"");

			StandAt(4.5f, 2);
			Act("Recruit", 0);
			StandAt(10, 8);
			Act("MakeChild", 350);
			Player.Instance.GetAbility<ParentAbility>().GrowChilds();
			Assert.Contains(Current.name, new[] { "Eat plants", "Bring meat home" });
			// Seven tasks means the six fixed ones plus exactly one drawn task.
			Assert.Equal(7, Mission.Instance.tasks.Count);
			// The frames let the payout and level change reach the HUD before it is read.
			Engine.RunFrames(250);
			Shows("MissionInfo text=\"" + Current.name, "Money text=\"93\"", "Level text=\"Level 3\"");
		}

		[Fact]
		public void EatingFoodOfTheWrongTypeMakesNoProgress()
		{
			Finish(2);
			StandAt(-4, -4);
			Act("Eat", 40);
			// An apple is plant food: the eat adds 1 money, but the meat task stays at zero.
			Shows("MissionInfo text=\"Eat meat\"", "Money text=\"1\"");
			Assert.Equal(0, Current.currentProgress);

			// From z 9.8 the tongue reaches the fly at z 11, and the fly counts as meat.
			StandAt(2, 9.8f);
			Act("Tongue", 75);
			Shows("MissionInfo text=\"Bring food home\"");
		}

		[Fact]
		public void ProgressAndTheDrawnTaskSurviveARestart()
		{
			Finish();
			StandAt(-4, -4);
			Act("Eat", 40);
			Restart("Missions");
			Shows("MissionInfo text=\"Eat some food\n1/2\"");


			Finish(5);
			var drawn = Current.name;
			Restart("Missions");
			Assert.Equal(drawn, Current.name);
			Assert.Equal(7, Mission.Instance.tasks.Count);
			// 21 is the 1 from the single eat plus the 20 paid when the sixth task completes.
			Shows("Money text=\"21\"");
		}

		[Fact]
		public void OnlyTheLastTaskPaysAndTheNextIsDrawnFromWhatTheLevelAllows()
		{
			Finish(5);
			Shows("Money text=\"0\"");
			var drawn = new HashSet<string>();
			// Each of the 30 finished drawn tasks pays 20, so 30 × 20 = 600.
			for (int i = 0; i < 30; i++)
			{
				Finish();
				drawn.Add(Current.name);
			}
			Assert.Equal(new HashSet<string> { "Eat plants", "Bring meat home" }, drawn);
			Shows("Money text=\"600\"");

			// Level 2 adds Kill a wolf to what can be drawn.
			Player.Instance.GetUserInfo().level.Value = 2;
			for (int i = 0; i < 30; i++)
			{
				Finish();
				drawn.Add(Current.name);
			}
			Assert.Contains("Kill a wolf", drawn);
		}

		[Fact]
		public void TheTaskPanelShowsTheTaskAndPausesTheGameUntilClosed()
		{
			Finish();
			StandAt(-4, -4);
			Act("Eat", 40);
			Act("Task", 0);
			Shows("TaskDescription text=\"Eat some food\"", "TaskProgress text=\"1/2\"");
			Assert.Equal(0, Time.timeScale);

			Act("CloseTask", 0);
			Assert.Equal(1, Time.timeScale);
			var screen = Commands.Screen();
			Assert.DoesNotContain("TaskPanel", screen);
			Assert.DoesNotContain("TaskTimeBar", screen);
			// The classic interface keeps the mini panel hidden; its bar still follows the task.
			Assert.DoesNotContain("TaskMiniPanel", screen);
			// 0.5 is the task's progress of 1 out of 2.
			Assert.Equal(0.5f, Object.FindObjectOfType<TaskInterfaceController>().ProgressTaskBar.bar.fillAmount);
		}

		[Fact]
		public void WithLaunchNextTheLastTaskReportsTheMissionCompleteOnce()
		{
			int completes = 0;
			Mission.Instance.launchNext = true;
			Mission.Instance.MissionComplete += m => completes++;
			// Six finishes end the fixed tasks, so the event must fire exactly once.
			Finish(6);
			Assert.Equal(1, completes);
		}

		// Plant food brought home and taken away again was never counted for meat, so takes nothing.
		[Fact]
		public void FoodOfAnotherTypeTakenFromHomeLeavesATypedTasksProgress()
		{
			Finish(6);
			// The loop stops after 30 draws if Bring meat home never comes up, and the next assert
			// then fails.
			for (int i = 0; i < 30 && Current.name != "Bring meat home"; i++)
				Finish();
			Assert.Equal("Bring meat home", Current.name);
			StandAt(-8, -3, 180);
			Act("Grab", 2);
			StandAt(10, 10, 180);
			Act("Grab", 2);
			Act("Grab", 2);
			Assert.Equal(0, Current.currentProgress);
		}

		// Outside mission mode the tasks run on with nothing on the HUD listening to them.
		[Fact]
		public void InFreePlayTheTasksMoveOnWithoutAnError()
		{
			Restart("FreePlay");
			var errors = new List<string>();
			// Only warnings, errors and exceptions are collected, so plain log lines don't fail
			// the test.
			Application.LogCallback log = (message, stack, type) => { if (type != LogType.Log) errors.Add(message); };
			Application.logMessageReceived += log;
			var target = ((ExploreArea)Current).target.position;
			StandAt(target.x, target.z);
			Application.logMessageReceived -= log;
			Assert.Equal("Eat some food", Current.name);
			Assert.Empty(errors);
			Act("Task", 0);
			// In free play the task panel's description is empty.
			Shows("TaskDescription text=\"\"");
		}
	}
}
