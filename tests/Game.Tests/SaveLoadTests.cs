using System.IO;
using System.Linq;
using System.Threading;
using Animals.Missions;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// Saves: the profile (UserInfo), the mission and the met players go to GAME_DATA/saves on
	// worker threads; money, skins and the mode to the PlayerPrefs file.
	public class SaveLoadTests : TestWorld
	{
		static void IntoGame(string mode, bool named = false)
		{
			Engine.RunFrames(10);
			if (!named)
			{
				Commands.Run("type NicknameInput Bobby");
				Commands.Run("click OK");
				Engine.RunFrames(2);
			}
			Commands.Run("click " + mode);
			Engine.RunFrames(5);
			Commands.Run("click Next");
			Commands.Run("click Next");
			Engine.RunFrames(2);
		}

		// Another run of the program on the same GAME_DATA, once the saves hold what is asked.
		void Restart(params string[] saved)
		{
			var saves = Path.Combine(dataPath, "saves");
			Assert.True(SpinWait.SpinUntil(() =>
			{
				Engine.RunFrames(1);
				var all = string.Concat(Directory.GetFiles(saves).Select(File.ReadAllText));
				return saved.All(all.Contains);
			}, 5000), string.Join("\n", Directory.GetFiles(saves).Select(f => f + ": " + File.ReadAllText(f))));
			Engine.Reset();
			PlayerPrefs.ReloadFromDisk();
			Scenes.Register();
			SceneManager.LoadScene(0);
		}

		static UserInfo Profile => Player.Instance.GetUserInfo();

		[Fact]
		public void WhatWasPlayedIsBackAfterARestart()
		{
			PlayerPrefs.SetInt("money", 250);
			IntoGame("Missions");
			var target = ((Animals.Missions.Tasks.ExploreArea)Mission.Instance.currentTask).target.position;
			Player.Instance.transform.position = new Vector3(target.x, 0, target.z);
			Engine.RunFrames(5);
			Assert.Equal("Eat some food", Mission.Instance.currentTask.name);
			Profile.level.Value = 1;
			Profile.xp.Value = 3;
			Commands.Run("click ShopButton");
			Engine.RunFrames(1);
			Assert.Null(Commands.Run("click SkinCard(Clone) 2"));
			Engine.RunFrames(1);
			Assert.Equal(150, GameManager.Instance.Money);

			Restart("\"Bobby\"", "\"value\": 3", "\"currentProgress\": 1");
			Engine.RunFrames(10);
			Assert.Null(Commands.Run("click Missions"));
			Engine.RunFrames(5);
			var screen = Commands.Screen();
			Assert.Contains("skin Red", screen);
			Assert.Contains("Money text=\"150\"", screen);
			Assert.Contains("Level text=\"Level 2\"", screen);
			Assert.Contains("MissionInfo text=\"Eat some food\n0/2\"", screen);
			Assert.Equal("Bobby", Profile.username.Value);
			Assert.Equal(3, Profile.xp.Value);
		}
		// Remote players met in the online room are kept with their names and levels.
		[Fact]
		public void TheRemotePlayersMetAreKeptForTheNextRun()
		{
			IntoGame("Multiplayer");
			Engine.RunFrames(600);
			var met = OnlineRoomManager.Instance.userInfosContainer.userInfos.Select(u => u.username.Value).ToList();
			Assert.NotEmpty(met);

			Restart(met.Select(n => "\"" + n + "\"").ToArray());
			IntoGame("Multiplayer", named: true);
			Assert.Equal(met, OnlineRoomManager.Instance.userInfosContainer.userInfos.Take(met.Count).Select(u => u.username.Value));
		}
			// The harmless mistake: an empty GAME_DATA starts a new game and nothing throws.
		[Fact]
		public void AnEmptyDataFolderStartsANewGame()
		{
			var errors = new System.Collections.Generic.List<string>();
			Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(text); };
			Application.logMessageReceived += log;
			Assert.Empty(Directory.GetFileSystemEntries(dataPath));
			IntoGame("Missions");
			Application.logMessageReceived -= log;
			var screen = Commands.Screen();
			Assert.Contains("Money text=\"0\"", screen);
			Assert.Contains("Level text=\"Level 1\"", screen);
			Assert.Contains("MissionInfo text=\"Explore the area\"", screen);
			Assert.Contains("skin Brown", screen);
			Assert.Equal("Bobby", Profile.username.Value);
			Assert.Empty(errors);
		}
	}
}
