using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// In multiplayer the room keeps 3 to 7 players (the local one counts); members change every
	// minRerandomTime..maxRerandomTime seconds, here shortened to 1 s before the room starts.
	public class OnlineRoomTests : TestWorld
	{
		public OnlineRoomTests()
		{
			SceneManager.sceneLoaded += (_, _) =>
			{
				var room = Object.FindObjectOfType<OnlineRoomManager>(true);
				if (room != null) room.minRerandomTime = room.maxRerandomTime = 1;
			};
			Engine.RunFrames(10);
			Commands.Run("type NicknameInput Bobby");
			Commands.Run("click OK");
			Engine.RunFrames(2);
		}

		static void Play(string mode)
		{
			Commands.Run("click " + mode);
			Engine.RunFrames(5);
			Commands.Run("click Next");
			Commands.Run("click Next");
		}

		static AIPlayer[] Remotes => Object.FindObjectsOfType<AIPlayer>();
		static string Name(AIPlayer p) => ((IUser)p).GetUserInfo().username.Value;

		[Fact]
		public void RemotePlayersJoinWithNamesAndLevelsTheChatTellsWhoConnectedAndSomeLeave()
		{
			Play("Multiplayer");
			Engine.RunFrames(20);
			Assert.NotEmpty(Remotes);
			var screen = Commands.Screen();
			foreach (var p in Remotes)
			{
				var info = ((IUser)p).GetUserInfo();
				Assert.Contains("name \"" + info.username.Value + " (" + (info.level.Value + 1) + ")\"", screen);
				Assert.NotNull(p.mapMark);
			}

			// Counted by player, not name: a profile freed by one who left can come back with another.
			var met = new HashSet<AIPlayer>();
			var seen = new HashSet<string>();
			var chat = new HashSet<string>();
			for (int i = 0; i < 60; i++)
			{
				Engine.RunFrames(25);
				met.UnionWith(Remotes);
				seen.UnionWith(Remotes.Select(Name));
				chat.UnionWith(GameObject.Find("ChatPanel").GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text));
			}
			Assert.Contains(chat, line => seen.Any(n => line == "<color=\"green\">" + n + " connected to the game</color>"));
			Assert.True(met.Count > Remotes.Length, "some remote players left");
			var room = OnlineRoomManager.Instance;
			Assert.InRange(Remotes.Length + 1, room.minRoomMembers, room.maxRoomMembers - 1);
			// Those who left took their map marks with them.
			Commands.Run("click Map");
			Assert.Equal(Remotes.Length, Commands.Screen().Split('\n').Count(l => l.StartsWith("  map mark RemotePlayer")));
		}

		// The name and level over a remote player is a billboard: twice as far from the camera, it
		// is drawn twice as large, so it keeps its size on the screen.
		[Fact]
		public void TheNameOverARemotePlayerKeepsItsSizeOnTheScreen()
		{
			Play("Multiplayer");
			Engine.RunFrames(20);
			var camera = Camera.main.transform;
			Remotes[0].transform.position = camera.position + camera.forward * 10 - Vector3.up * 2;
			Remotes[1].transform.position = camera.position + camera.forward * 20 - Vector3.up * 2;
			Engine.RunFrames(1);
			var near = Remotes[0].GetComponentInChildren<Canvas>().transform.localScale.x;
			Assert.InRange(Remotes[1].GetComponentInChildren<Canvas>().transform.localScale.x / near, 1.9f, 2.1f);
		}

		// Far from the player (the cheap, Manual group) remote players still wander.
		[Fact]
		public void RemotePlayersFarFromThePlayerStillMove()
		{
			Play("Multiplayer");
			Engine.RunFrames(20);
			var far = Remotes[0];
			far.transform.position = new Vector3(90, 0, 90);
			Engine.RunFrames(1000);
			Assert.False(far.Active);
			Assert.NotEqual(new Vector3(90, 0, 90), far.transform.position);
		}

		// Players in a raid are kept in the room until it ends, even before its fight starts.
		[Fact]
		public void TheRoomDropsNoPlayerWhoJoinedARaid()
		{
			Play("Multiplayer");
			Engine.RunFrames(20);
			OnlineRoomManager.Instance.minRoomMembers = OnlineRoomManager.Instance.maxRoomMembers = 1;
			var joined = Remotes;
			BossRaid.Instance.participantsList.AddRange(joined);
			Engine.RunFrames(500);
			Assert.Equal(joined.Length, Remotes.Length);
		}

		[Fact]
		public void ProfilesAreSavedAndLoadedAgainInTheNextRoom()
		{
			Play("Multiplayer");
			Engine.RunFrames(20);
			var names = Remotes.Select(Name).ToArray();
			Commands.Run("click Pause");
			Commands.Run("click MainMenu");
			Engine.RunFrames(5);
			Play("Multiplayer");
			Engine.RunFrames(5);
			var saved = OnlineRoomManager.Instance.userInfosContainer.userInfos.Select(u => u.username.Value).ToList();
			Assert.All(names, n => Assert.Contains(n, saved));
		}

		// A player who left frees its profile: with reuse always chosen, later ones come back with it.
		[Fact]
		public void ALeavingPlayersProfileIsUsedAgain()
		{
			SceneManager.sceneLoaded += (_, _) => Object.FindObjectOfType<OnlineRoomManager>(true).generateUserInfoPossibility = 0;
			Play("Multiplayer");
			var met = new HashSet<AIPlayer>();
			for (int i = 0; i < 60; i++)
			{
				Engine.RunFrames(25);
				met.UnionWith(Remotes);
			}
			Assert.True(OnlineRoomManager.Instance.userInfosContainer.userInfos.Count < met.Count);
		}

		[Fact]
		public void ALostConnectionShowsConnectFailedThenTheMainMenu()
		{
			Play("Multiplayer");
			Engine.RunFrames(20);
			Connectivity.Network.Connected = false;
			try
			{
				Engine.RunFrames(160);
				Assert.Equal(GameManager.GameState.ConnectFailed, GameManager.Instance.state);
				Assert.Contains("Message text=\"Connection lost\"", Commands.Screen());
				Engine.RunFrames(160);
				Assert.Equal("Menu", SceneManager.GetActiveScene().name);
			}
			finally { Connectivity.Network.Connected = true; }
		}

		[Fact]
		public void InSinglePlayerNoRemotePlayerComes()
		{
			Play("FreePlay");
			Engine.RunFrames(300);
			Assert.Empty(Remotes);
			Assert.DoesNotContain("RemotePlayer", Commands.Screen());
		}

		[Fact]
		public void ADeadRemotePlayersProfileIsResetToLevelZeroWithoutAName()
		{
			Play("Multiplayer");
			Engine.RunFrames(20);
			var p = Remotes[0];
			var info = ((IUser)p).GetUserInfo();
			info.level.Value = 4;
			p.GetAbility<Health>().ApplyDamage(null, "test", 1000);
			Engine.RunFrames(2);
			Assert.Equal("", info.username.Value);
			Assert.Equal(0, info.level.Value);
			Assert.Equal(Vector3.zero, info.lastPosition.Value);
		}
	}
}
