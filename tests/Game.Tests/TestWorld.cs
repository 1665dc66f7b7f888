using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Each test starts the program afresh, as the host does, with its own empty GAME_DATA.
	public abstract class TestWorld : IDisposable
	{
		protected readonly string dataPath;

		protected TestWorld()
		{
			dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dataPath);
			Environment.SetEnvironmentVariable("GAME_DATA", dataPath);
			PlayerPrefs.ReloadFromDisk();
			Engine.Reset();
			// The same draws each run, so where the cub's ghost comes and who moves where repeat.
			UnityEngine.Random.InitState(1);
			Host.Scenes.Register();
			SceneManager.LoadScene(0);
		}

		// From the start through a new nickname and the tutorial into the game in the given mode.
		protected static void IntoGame(string mode = "FreePlay")
		{
			Engine.RunFrames(10);
			Host.Commands.Run("type NicknameInput Bobby");
			Host.Commands.Run("click OK");
			Engine.RunFrames(2);
			Host.Commands.Run("click " + mode);
			Engine.RunFrames(5);
			Host.Commands.Run("click Next");
			Host.Commands.Run("click Next");
		}

		// Back to the main menu from the pause panel, and into the game again in the given mode.
		protected static void Restart(string mode = "FreePlay")
		{
			Host.Commands.Run("click Pause");
			Host.Commands.Run("click MainMenu");
			Engine.RunFrames(5);
			Host.Commands.Run("click " + mode);
			Engine.RunFrames(5);
		}

		// The errors and exceptions logged while the given steps run.
		protected static int ErrorsWhile(Action steps)
		{
			var errors = 0;
			Application.LogCallback count = (_, _, type) => errors += type == LogType.Exception || type == LogType.Error ? 1 : 0;
			Application.logMessageReceived += count;
			steps();
			Application.logMessageReceived -= count;
			return errors;
		}

		// Pause, then the main menu, with time for a search thread to have run: the errors this logs.
		protected static int ErrorsLeavingForTheMenu() => ErrorsWhile(() =>
		{
			Host.Commands.Run("click Pause");
			Host.Commands.Run("click MainMenu");
			Engine.RunFrames(10);
			System.Threading.Thread.Sleep(200);
		});

		// The player put at (x, 0, z), then a few frames for its triggers.
		protected static void StandAt(float x, float z, int frames = 2)
		{
			Player.Instance.transform.position = new Vector3(x, 0, z);
			Engine.RunFrames(frames);
		}

		public void Dispose()
		{
			Engine.Reset();
			try { Directory.Delete(dataPath, true); } catch (IOException) { }
		}
	}
}
