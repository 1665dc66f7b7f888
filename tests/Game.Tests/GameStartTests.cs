/*
 * Plays a new player's first run from the menu to the game. It types a nickname, picks Missions
 * and presses Next twice to pass the tutorial. It then checks the scene, the saved name, the game
 * state, the first task and the starting screen.
 */
using Animals.Missions;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class GameStartTests : TestWorld
	{
		[Fact]
		public void ANewPlayerNamesItselfChoosesAModeAndPlays()
		{
			Engine.RunFrames(10);
			Commands.Run("type NicknameInput ab");
			// A two-letter name leaves OK unpressable; "Bobby" is accepted.
			Assert.Equal("button OK can't be pressed", Commands.Run("click OK"));
			Commands.Run("type NicknameInput Bobby");
			Assert.Null(Commands.Run("click OK"));
			Engine.RunFrames(2);
			Assert.Null(Commands.Run("click Missions"));
			Engine.RunFrames(5);
			Assert.Equal("game", SceneManager.GetActiveScene().name);
			Assert.Equal("Bobby", Player.Instance.GetUserInfo().username.Value);
			// The game stays in the tutorial state until the two Next presses.
			Assert.Equal(GameManager.GameState.Tutorial, GameManager.Instance.state);
			Commands.Run("click Next");
			Commands.Run("click Next");
			Assert.Equal(GameManager.GameState.Game, GameManager.Instance.state);
			Assert.Equal("Explore the area", Mission.Instance.currentTask.name);
			var screen = Commands.Screen();
			Assert.Contains("Player at (2.0, 0.0, 2.0) health 100/100", screen);
			Assert.Contains("HealthBar", screen);
			Assert.Contains("Money text=\"0\"", screen);
			Assert.Contains("MissionInfo text=\"Explore the area\"", screen);
		}
	}
}
