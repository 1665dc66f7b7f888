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
	}
}
