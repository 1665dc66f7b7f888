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

		// The profile's save fails on its thread, queued in the same frame as a task's: it is
		// written again on the main thread.
		[Fact]
		public void AProfileSaveThatFailsOnItsThreadIsWrittenOnTheMainThread()
		{
			IntoGame("Missions");
			string file = null;
			Assert.True(SpinWait.SpinUntil(() =>
			{
				Engine.RunFrames(1);
				file = Directory.GetFiles(Path.Combine(dataPath, "saves")).FirstOrDefault(f => File.ReadAllText(f).StartsWith("UserInfo\n"));
				return file != null;
			}, 5000));
			Engine.RunFrames(10);
			Thread.Sleep(100);
			File.Delete(file);
			Directory.CreateDirectory(file);
			int errors = 0;
			Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) errors++; };
			Application.logMessageReceived += log;
			Profile.username.Value = "Carol";
			Mission.Instance.tasks[1].AddProgress();
			Assert.True(SpinWait.SpinUntil(() => { Engine.RunFrames(1); return errors > 0; }, 5000));
			Application.logMessageReceived -= log;
			Directory.Delete(file);
			Assert.True(SpinWait.SpinUntil(() => { Engine.RunFrames(1); return File.Exists(file) && File.ReadAllText(file).Contains("Carol"); }, 5000));
		}

		// A task's own reference (an age) comes back after a restart, also when the age's
		// instance id starts with the digits of the profile's, which is tracked first.
		[Fact]
		public void ATasksOwnReferencesComeBackAfterARestart()
		{
			IntoGame("Missions");
			var prefix = Profile.GetInstanceID().ToString();
			Age age;
			do age = ScriptableObject.CreateInstance<Age>(); while (!age.GetInstanceID().ToString().StartsWith(prefix));
			age.Scale = 3;
			Mission.Instance.tasks[1].ages.Add(age);
			Mission.Instance.tasks[1].AddProgress();

			Restart("\"Scale\": 3", "\"currentProgress\": 1");
			age.Scale = 0;
			Engine.RunFrames(10);
			Assert.Null(Commands.Run("click Missions"));
			Engine.RunFrames(5);
			Assert.Equal(3, Mission.Instance.tasks[1].ages.Single().Scale);
		}

		// A reset profile is blank at the next start, and the one named then is kept.
		[Fact]
		public void AResetProfileIsBlankAtTheNextStartAndTheNewOneIsKept()
		{
			IntoGame("Missions");
			Object.FindObjectOfType<UserInfosSaver>().Reset();
			Restart();
			Engine.RunFrames(10);
			Assert.Equal("", Profile.username.Value);
			Commands.Run("type NicknameInput Alice");
			Assert.Null(Commands.Run("click OK"));
			Restart("\"Alice\"");
			Engine.RunFrames(10);
			Assert.Equal("Alice", Profile.username.Value);
		}

		public class Link : ScriptableObject
		{
			public Link other;
		}

		// A change to an object loaded by name is saved under that name; two objects that refer
		// to each other are saved.
		[Fact]
		public void ObjectsLoadedByNameOrReferringToEachOtherAreSaved()
		{
			IntoGame("Missions");
			var saves = Path.Combine(dataPath, "saves");
			var container = SaveManager.Instance.LoadObject<OnlineRoomManager.UserInfosContainer>("OnlineRoomManager+UserInfosContainer");
			container.userInfos.Add(Profile);
			container.Save();
			Assert.Contains("saveManagerID", File.ReadAllText(Path.Combine(saves, "OnlineRoomManager+UserInfosContainer")));

			var a = ScriptableObject.CreateInstance<Link>();
			a.other = ScriptableObject.CreateInstance<Link>();
			a.other.other = a;
			a.name = "Links";
			SaveManager.Instance.SaveObject(a);
			Assert.Contains("saveManagerID", File.ReadAllText(Path.Combine(saves, "Links")));
		}
	}
}
