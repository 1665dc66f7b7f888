/*
 * Drives the game through text commands and frame steps, then reads the screen dump, the time
 * scale, stats and the data folder. Each test enters a mode and most open the cheats panel with
 * ten alternating corner taps. They then press one of its buttons and check what changed. The
 * release case sets an environment variable and always clears it, so later tests run as a debug
 * build.
 */
using System;
using System.IO;
using Animals.Missions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The cheats panel: ten alternating taps on the corners turn it on in a debug build; its buttons
	// give money, wipe prefs and saves, move the task on and bring the dead animal back.
	public class CheatsTests : TestWorld
	{
		/// <summary>
		/// Five frames after IntoGame let the scene settle before any button is clicked.
		/// </summary>
		static void EnterGame(string mode)
		{
			IntoGame(mode);
			Engine.RunFrames(5);
		}

		/// <summary>
		/// With alternate on, even taps go left and odd ones right, so ten taps are five left-right
		/// pairs starting left; with it off, every tap is a left one.
		/// </summary>
		static void Tap(int times, bool alternate = true)
		{
			for (int i = 0; i < times; i++)
				Commands.Run(alternate && i % 2 == 1 ? "click CheatsTapRight" : "click CheatsTapLeft");
		}

		static void OpenCheats()
		{
			Tap(10);
			// Commands.Run returns null for a click that worked and a message otherwise, as the
			// release test's "no active button Cheats" shows.
			Assert.Null(Commands.Run("click Cheats"));
		}

		/// <summary>
		/// One screen dump is taken and each line must appear somewhere in it; their order is not
		/// checked.
		/// </summary>
		static void Shows(params string[] lines)
		{
			var screen = Commands.Screen();
			foreach (var line in lines)
				Assert.Contains(line, screen);
		}

		[Fact]
		public void TapsOpenThePanelAndItsButtonsGiveMoneyAndMoveTheTaskOn()
		{
			EnterGame("Missions");
			OpenCheats();
			Shows("CheatsPanel", "LogText text=\"LOG: Analytics event Tutorial Done", "LOG: TELLEREN MenuSwitch: MainMenu", "MissionInfo text=\"Explore the area\"");
			// The game is paused while the panel is open, and closing it sets the time scale back
			// to 1.
			Assert.Equal(0f, Time.timeScale);
			Commands.Run("click AddMoney");
			Commands.Run("click AddMoney");
			// Two AddMoney presses give 2000, so 1000 a press; ProgressTask ends the explore task,
			// and the food task shows at 0 of 2.
			Commands.Run("click ProgressTask");
			Shows("Money text=\"2000\"", "MissionInfo text=\"Eat some food\n0/2\"");
			// The log shows CompleteTask finishing the food task with one EatFood progress, and
			// the next task comes up.
			Commands.Run("click CompleteTask");
			Shows("MissionInfo text=\"Eat meat\"", "LOG: NewMission > TaskProgress: Animals.Missions.Tasks.EatFood +1 / completed = True");
			Commands.Run("click CloseCheats");
			Assert.Equal(1f, Time.timeScale);
		}

		[Theory]
		[InlineData(false, false)]
		[InlineData(true, true)]
		public void OnlyAlternatingTapsInADebugBuildTurnTheCheatsOn(bool alternate, bool release)
		{
			// The two cases are a debug build with twelve taps all on the left, and a release
			// build with the right ten alternating taps; neither may open the panel.
			Environment.SetEnvironmentVariable("GAME_RELEASE", release ? "1" : null);
			try
			{
				EnterGame("FreePlay");
				Tap(release ? 10 : 12, alternate);
				Assert.Equal("no active button Cheats", Commands.Run("click Cheats"));
			}
			finally { Environment.SetEnvironmentVariable("GAME_RELEASE", null); }
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void WipeClearsPrefsAndSavesAndReloads(bool savesExist)
		{
			EnterGame("FreePlay");
			OpenCheats();
			// Without the saves folder the wipe has nothing to delete, and it still must not log a
			// missing-directory error.
			if (!savesExist)
				Directory.Delete(Path.Combine(dataPath, "saves"), true);
			Commands.Run("click ClearPrefs");
			// Ten frames are enough for the wipe to reload into the menu, where a wiped player is
			// asked for a nickname again.
			Engine.RunFrames(10);
			Shows("scene: Menu", "NicknamePanel");
			// The game scene's teardown leaves nothing running into the next one.
			Assert.DoesNotContain("DirectoryNotFound", Commands.Screen());
			Assert.DoesNotContain("EXCEPTION", Commands.Screen());
			Assert.False(Directory.Exists(Path.Combine(dataPath, "saves", "1")));
		}

		[Fact]
		public void AfterAReloadTappingAStatBarFillsIt()
		{
			EnterGame("FreePlay");
			OpenCheats();
			Commands.Run("click ClearPrefs");
			Engine.RunFrames(10);
			Commands.Run("click CloseCheats");
			EnterGame("FreePlay");
			var satiety = Player.Instance.GetAbility<Satiety>();
			// Ten is well below the maximum, so the fill from one tap shows.
			satiety.Value = 10;
			Assert.Null(Commands.Run("click SatietyBar"));
			Assert.Equal(satiety.maxValue, satiety.Value);
		}

		[Theory]
		[InlineData(0f, 100f, false)]
		[InlineData(50f, 50f, true)]
		public void TotemBringsBackOnlyADeadAnimal(float health, float after, bool stillOn)
		{
			EnterGame("FreePlay");
			OpenCheats();
			Player.Instance.GetAbility<Health>().Value = health;
			// One frame lets the zero health take effect before the Totem is pressed.
			Engine.RunFrames(1);
			Commands.Run("click Totem");
			Assert.Equal(after, Player.Instance.GetAbility<Health>().Value);
			// At health 0 the Totem sets health to 100 and the panel closes; at 50 nothing changes
			// and the panel stays open.
			Assert.Equal(stillOn, Cheats.Instance.gameObject.activeSelf);
		}

		[Fact]
		public void TheLogShowsOlderLinesPastAFilteredOne()
		{
			EnterGame("FreePlay");
			OpenCheats();
			Debug.Log("older line");
			Debug.LogWarning("filtered line");
			// Hiding warnings must still leave the earlier plain log line on screen.
			Cheats.Instance.ChangeWarningsValue(false);
			Shows("LOG: older line");
			Assert.DoesNotContain("filtered line", Commands.Screen());
		}
	}
}
