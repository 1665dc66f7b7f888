using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The raid point stands at (2, 0, 12), north of the start; walking north reaches its trigger.
	public class BossRaidTests : TestWorld
	{
		static BossRaid Raid => BossRaid.Instance;

		static void ToRaidPoint()
		{
			IntoGame("Multiplayer");
			Engine.RunFrames(5);
			Commands.Run("axis Vertical 1");
			Engine.RunFrames(150);
			Commands.Run("axis Vertical 0");
			Engine.RunFrames(5);
		}

		[Fact]
		public void YesInvitesTheRoomCountdownSpawnsTheBossAndItsDeathEndsTheRaid()
		{
			ToRaidPoint();
			Assert.Contains("InvitePanel", Commands.Screen());
			// Every simulated player accepts, so the raid does not rest on chance.
			foreach (var remote in Object.FindObjectsOfType<AIPlayer>())
				typeof(AIPlayer).GetField("acceptRaidRequestPossibility", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(remote, 1f);
			Commands.Run("click Yes");
			// The raid's interface goes on under the open map.
			Commands.Run("click Map");
			for (int i = 0; i < 2000 && Raid.Status != BossRaid.RaidStatus.Countdown; i++) Engine.RunFrames(1);
			Assert.True(Raid.participantsList.Count >= Raid.minParticipantsCount);
			Assert.True(Raid.wallCollidersGameObject.activeSelf);
			Engine.RunFrames(50);
			Assert.Matches("Countdown text=\"\\d+s\"", Commands.Screen());
			for (int i = 0; i < 1000 && Raid.Status != BossRaid.RaidStatus.Fight; i++) Engine.RunFrames(1);
			Assert.Equal(BossRaid.RaidStatus.Fight, Raid.Status);
			// A running idle tactic gives way to a raid tactic only by chance on each strategy tick.
			var screen = Commands.Screen();
			for (int i = 0; i < 50 && Raid.Status == BossRaid.RaidStatus.Fight && !Regex.IsMatch(screen, "tactic (FightBoss|RunToRaidPoint)"); i++)
			{
				Engine.RunFrames(20);
				screen = Commands.Screen();
			}
			Assert.Contains("Bear(Clone)", screen);
			Assert.Contains("BossHealth", screen);
			Assert.Matches("tactic (FightBoss|RunToRaidPoint)", screen);

			Assert.Equal(BossRaid.RaidStatus.Fight, Raid.Status);
			Raid.boss.GetAbility<Health>().ApplyDamage(null, "", 10000);
			Engine.RunFrames(5);
			Assert.Equal(BossRaid.RaidStatus.Ended, Raid.Status);
			Assert.False(Raid.wallCollidersGameObject.activeSelf);
			Assert.Empty(Raid.participantsList);
			Assert.DoesNotContain("BossHealth", Commands.Screen());
		}

		[Fact]
		public void NoStartsNoRaidAndThePointCanBeUsedAgain()
		{
			ToRaidPoint();
			Commands.Run("click No");
			Engine.RunFrames(5);
			Assert.Equal(BossRaid.RaidStatus.Ended, Raid.Status);
			Assert.Empty(Raid.participantsList);
			Assert.False(Raid.wallCollidersGameObject.activeSelf);
			Assert.DoesNotContain("InvitePanel", Commands.Screen());
			Assert.DoesNotContain("Bear(Clone)", Commands.Screen());

			var player = Object.FindObjectOfType<Player>();
			player.transform.position = new Vector3(2, 0, -20);
			Engine.RunFrames(5);
			player.transform.position = new Vector3(2, 0, 12);
			Engine.RunFrames(5);
			Assert.Equal(BossRaid.RaidStatus.RequestSended, Raid.Status);
			Assert.Contains("InvitePanel", Commands.Screen());
		}

		// Too few left alive in the countdown, with no answer to wait for: the raid is aborted and
		// no boss comes; the next raid counts down again.
		[Fact]
		public void ARaidLeftTooSmallInItsCountdownEndsAndTheNextCountsDownAgain()
		{
			ToRaidPoint();
			foreach (var remote in Object.FindObjectsOfType<AIPlayer>())
				typeof(AIPlayer).GetField("acceptRaidRequestPossibility", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(remote, 1f);
			// Long enough for the last answers (up to 12 s each) to come before the boss.
			Raid.countdownStartTime = 30;
			Commands.Run("click Yes");
			for (int i = 0; i < 2000 && (Raid.Status != BossRaid.RaidStatus.Countdown || Raid.awaitedPlayersList.Count > 0); i++) Engine.RunFrames(1);
			var remotes = Raid.participantsList.OfType<AIPlayer>().ToArray();
			foreach (var remote in remotes.Skip(Raid.minParticipantsCount - 2))
				remote.GetAbility<Health>().ApplyDamage(null, "test", 1000);
			// A late answer from one still standing.
			((IUser)remotes[0]).RequestRaid(remotes[0]);
			for (int i = 0; i < 650 && Raid.Status == BossRaid.RaidStatus.Countdown; i++) Engine.RunFrames(1);
			Assert.Equal(BossRaid.RaidStatus.Ended, Raid.Status);
			Assert.Empty(Raid.participantsList);
			Assert.False(Raid.wallCollidersGameObject.activeSelf);
			Engine.RunFrames(800);
			Assert.DoesNotContain("Bear(Clone)", Commands.Screen());

			Raid.minParticipantsCount = 2;
			var player = Object.FindObjectOfType<Player>();
			player.transform.position = new Vector3(2, 0, -20);
			Engine.RunFrames(5);
			player.transform.position = new Vector3(2, 0, 12);
			Engine.RunFrames(5);
			Commands.Run("click Yes");
			for (int i = 0; i < 2000 && Raid.Status != BossRaid.RaidStatus.Countdown; i++) Engine.RunFrames(1);
			Assert.Equal(BossRaid.RaidStatus.Countdown, Raid.Status);
		}

		// A remote player answers each request once, however often the raid has asked for its
		// answer.
		[Fact]
		public void ARemotePlayerAnswersEachRequestOnce()
		{
			IntoGame("Multiplayer");
			Engine.RunFrames(20);
			IUser remote = Object.FindObjectsOfType<AIPlayer>()[0];
			int answers = 0;
			System.Action<IUser, bool> count = (_, _) => answers++;
			remote.AddReplyRaidRequestCallback(count);
			remote.AddReplyRaidRequestCallback(count);
			remote.RequestRaid(remote);
			Engine.RunFrames(650);
			Assert.Equal(1, answers);
		}

		// A dead player lying at the raid point asks nothing: a corpse is no body that enters.
		[Fact]
		public void ADeadPlayerAtTheRaidPointStartsNoRaid()
		{
			IntoGame("Multiplayer");
			Engine.RunFrames(20);
			var remote = Object.FindObjectsOfType<AIPlayer>()[0];
			remote.GetAbility<Health>().ApplyDamage(null, "test", 1000);
			remote.transform.position = new Vector3(2, 0, 12);
			Engine.RunFrames(5);
			Assert.Equal(BossRaid.RaidStatus.None, Raid.Status);
		}

		// A yes from the dead counts as a no, and answers that come after the fight has begun
		// start no second countdown: one boss, and the fight goes on.
		[Fact]
		public void DeadAndLateAnswersLeaveTheRaidAsItIs()
		{
			ToRaidPoint();
			var remotes = Object.FindObjectsOfType<AIPlayer>();
			foreach (var remote in remotes)
				typeof(AIPlayer).GetField("acceptRaidRequestPossibility", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(remote, 1f);
			Commands.Run("click Yes");
			var dead = remotes[0];
			dead.GetAbility<Health>().ApplyDamage(null, "test", 1000);
			for (int i = 0; i < 2000 && Raid.Status != BossRaid.RaidStatus.Fight; i++) Engine.RunFrames(1);
			Assert.DoesNotContain(dead, Raid.participantsList);
			Raid.boss.GetAbility<Health>().maxValue = 1e6f;
			Raid.boss.GetAbility<Health>().Value = 1e6f;
			// Asked again, as when walking into the raid's trigger.
			((IUser)remotes[1]).RequestRaid(remotes[1]);
			Engine.RunFrames(650);
			Assert.Equal(BossRaid.RaidStatus.Fight, Raid.Status);
			Assert.Single(Object.FindObjectsOfType<Bot>(), b => b.name == "Bear(Clone)");
		}
	}
}
