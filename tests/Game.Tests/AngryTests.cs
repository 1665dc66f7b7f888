using System;
using Animals.Missions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The survival variant, started with ANGRY_ANIMAL=1. Rabbits stand at z 6 (x 0.5 and 3.5) either
	// side of the player's path north from (2, 0, 2).
	public class AngryTests : TestWorld, IDisposable
	{
		void IDisposable.Dispose()
		{
			Environment.SetEnvironmentVariable("ANGRY_ANIMAL", null);
			Dispose();
		}

		// From the start into free play, in the survival variant or not.
		static void Enter(bool angry = true)
		{
			Environment.SetEnvironmentVariable("ANGRY_ANIMAL", angry ? "1" : null);
			IntoGame();
		}

		static void Act(string command, int frames = 20)
		{
			Commands.Run(command);
			Engine.RunFrames(frames);
		}

		static void Die() => Player.Instance.GetAbility<Health>().ApplyDamage(null, "test", float.PositiveInfinity);

		static string Records(int meters, int killed, int allies) =>
			$"Distance text=\"{meters} meters\"\n        Killed text=\"{killed} killed\"\n        Allies text=\"{allies} allies\"";

		[Fact]
		public void TheRecordsCountAsThePlayerWalksKillsAndSpawnsAnAllyAndShowOnLosing()
		{
			Enter();
			// 3.6 m north, between the rabbits.
			Act("axis Vertical 1", 60);
			Act("axis Vertical 0", 2);
			for (int i = 0; i < 4; i++)
				Act("click Attack");
			var screen = Commands.Screen();
			Assert.Contains("RecordsPanel\n        " + Records(3, 2, 0), screen);

			// The allies bar fills in 10 s; the ally comes after 10 s on the spawner.
			Engine.RunFrames(400);
			Act("click SpawnAllies", 510);
			screen = Commands.Screen();
			Assert.Contains("Fox(Clone) at", screen);
			Assert.Contains(Records(3, 2, 1), screen);

			Die();
			screen = Commands.Screen();
			// Two peaceful kills: a record point each, paid on top of the kills' money.
			Assert.Contains("LoseRecords\n        " + Records(3, 2, 1) + "\n        Reward text=\"2\"", screen);
			Assert.Equal(22, GameManager.Instance.Money);
		}

		[Fact]
		public void DyingAtOnceShowsEveryRecordAtZero()
		{
			Enter();
			Engine.RunFrames(2);
			Assert.Contains("RecordsPanel\n        " + Records(0, 0, 0), Commands.Screen());
			Die();
			var screen = Commands.Screen();
			Assert.Contains("LoseRecords\n        " + Records(0, 0, 0) + "\n        Reward text=\"0\"", screen);
			Assert.Equal(0, GameManager.Instance.Money);
		}

		// The mission manager switches itself off, but stays the one the game asks for its mission.
		[Fact]
		public void TheVariantRunsWithoutMissionsOrShop()
		{
			Enter();
			Assert.False(MissionManager.Instance.gameObject.activeSelf);
			Assert.Null(Mission.Instance);
			Assert.False(Mission.Progress(typeof(Task)));
			Assert.DoesNotContain("ShopButton", Commands.Screen());
			Commands.Run("click Pause");
			Assert.Contains("PauseMissionInfo text=\"Survive\"", Commands.Screen());
		}

		[Fact]
		public void OutsideTheVariantNoRecordsAreCounted()
		{
			Enter(false);
			Assert.Null(RecordsCounter.Instance);
			Player.Instance.transform.position = new Vector3(2, 0, 6);
			Engine.RunFrames(2);
			for (int i = 0; i < 3; i++)
				Act("click Attack");
			var screen = Commands.Screen();
			Assert.Contains("health 0/30", screen);
			Assert.DoesNotContain("RecordsPanel", screen);
			Die();
			Assert.DoesNotContain("LoseRecords", Commands.Screen());
			Assert.Equal(10, GameManager.Instance.Money);
			Assert.NotNull(Mission.Instance);
		}
	}
}
