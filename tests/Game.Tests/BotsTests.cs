using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Forest animals spawn 20-120 m from the player among points at x -180..-60, z 60..180; the bear
	// stands at (150, -150) and cars drive the road at z -100; "Birds" has no spawn point.
	public class BotsTests : TestWorld
	{
		public BotsTests()
		{
			IntoGame();
		}

		static Player P => Player.Instance;
		static float Hp(Animal a) => a.GetAbility<Health>().Value;
		static float From(Component a, float x, float z) => Vector3.Distance(a.transform.position, new Vector3(x, 0, z));

		static void Go(float x, float z, int frames)
		{
			P.transform.position = new Vector3(x, 0, z);
			Engine.RunFrames(frames);
		}

		// The shown bots of an area.
		static Bot[] Out(string area) => GameObject.Find("BotAreasContainer").transform.Find(area).GetComponentsInChildren<Bot>();

		// A copy of an area's prefab, as the manager spawns it, east of everything.
		static Bot Spawn(string name)
		{
			var prefab = BotManager.Instance.botAreas.SelectMany(a => a.botsPrefabs).First(b => b.name == name);
			return Object.Instantiate(prefab, new Vector3(100, 0, 60), Quaternion.identity);
		}

		[Fact]
		public void BotsAppearAroundThePlayerFarOnesGoOrHideAndAnAreaWithoutPointsSpawnsNothing()
		{
			var errors = 0;
			Application.LogCallback count = (_, _, type) => errors += type == LogType.Exception || type == LogType.Error ? 1 : 0;
			Application.logMessageReceived += count;
			Engine.RunFrames(100);
			Assert.Equal(6, Out("Animals").Length);
			Assert.All(Out("Animals"), b => Assert.InRange(From(b, 2, 2), 15, 125));
			Assert.Equal(2, Out("Cars").Length);
			Assert.Empty(Out("Bosses"));
			Assert.DoesNotContain("Bear", Commands.Screen());

			Go(150, 150, 150);
			Assert.Empty(Out("Animals"));
			Assert.Empty(Out("Cars"));
			Assert.Equal(2, Object.FindObjectsOfType<Bot>(true).Count(b => b.name == "Car(Clone)"));
			Assert.Equal(2, Out("Meadow").Length);
			Assert.All(Out("Meadow"), b => Assert.InRange(From(b, 150, 150), 25, 90));

			Go(-120, 120, 150);
			Assert.Equal(6, Out("Animals").Length);
			Assert.All(Out("Animals"), b => Assert.InRange(From(b, -120, 120), 15, 125));
			Assert.Empty(Out("Birds"));
			Application.logMessageReceived -= count;
			Assert.Equal(0, errors);
		}

		// An area's graph search still queued as the player leaves for the menu is dropped with
		// the scene: it doesn't run on without the scene's grid.
		[Fact]
		public void AnAreasSearchQueuedAsTheSceneGoesIsDropped()
		{
			BotManager.Instance.StartCoroutine(BotManager.Instance.botAreas[0].GetGraphPoints(true));
			Assert.Equal(0, ErrorsLeavingForTheMenu());
		}

		// A game whose bot manager has no area at all runs on.
		[Fact]
		public void AGameWithoutBotAreasRunsOn()
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (_, _) => Object.FindObjectOfType<BotManager>()?.botAreas.Clear();
			var frames = System.Threading.Tasks.Task.Run(() => { Restart(); Engine.RunFrames(10); });
			Assert.True(frames.Wait(10000), "the game froze");
			Assert.NotNull(BotManager.Instance);
		}

		// A grid group spawning on all its free nodes (the default) keeps them about the player, also
		// without stored bounds.
		[Fact]
		public void AGraphGroupSpawnsOnAllItsFreeNodesAndKeepsThemAboutThePlayer()
		{
			Go(-100, -100, 1);
			var clover = new GamePrefabs.GameItem
			{
				name = "Clover", tag = "", items = GamePrefabs.Instance.items.Find(g => g.name == "Flowers").items, useGraphData = true,
				spawnBounds = new Bounds(Vector3.zero, new Vector3(12, 10, 12)),
			};
			GamePrefabs.Instance.items.Add(clover);
			clover.InitialSpawn();
			var grown = clover.spawned.Select(f => f.go).ToArray();
			Assert.NotEmpty(grown);
			Engine.RunFrames(60);
			Assert.Equal(grown, clover.spawned.Select(f => f.go));
			Assert.All(grown, go => Assert.True(go != null));
		}

		[Fact]
		public void APeacefulBotStandingStillFleesAtOnceWhenHurt()
		{
			var elk = Spawn("Elk");
			elk.GetComponentInChildren<PeacefulAbility>().standPossibility = 0;
			var path = elk.GetAbility<PathFindAbility>();
			Go(100, 58.5f, 150);
			Assert.Null(path.target);

			Commands.Run("click Attack");
			Engine.RunFrames(15);
			Assert.Equal(30, Hp(elk));
			Assert.NotNull(path.target);
			var hurtAt = elk.transform.position;
			Engine.RunFrames(50);
			Assert.True(Vector3.Distance(hurtAt, elk.transform.position) > 1);
		}

		[Fact]
		public void AnAggressiveBotBitesLetsGoPastItsRadiusAndTakesUpANewChase()
		{
			var wolf = Spawn("Wolf");
			var path = wolf.GetAbility<PathFindAbility>();
			var agressive = wolf.GetAbility<AgressiveAbility>();
			Go(103, 60, 250);
			Assert.True(agressive.activated);
			Assert.Equal(P.transform, path.target);
			Assert.True(Hp(P) < 100);

			// Walked away east: more than 30 m from where the chase began, the wolf lets go.
			for (int i = 0; i < 1500 && agressive.activated; i++)
			{
				P.transform.position += new Vector3(0.04f, 0, 0);
				Engine.RunFrames(1);
			}
			Assert.False(agressive.activated);
			Assert.InRange(P.transform.position.x, 130, 140);

			// Met again beyond that radius, it chases anew.
			Go(wolf.transform.position.x + 9, 60, 100);
			Assert.True(agressive.activated);
			Assert.Equal(P.transform, path.target);
		}

		[Fact]
		public void ANeutralBotLeavesThePlayerAloneUntilHurtThenTurnsOnIt()
		{
			var bison = Spawn("Bison");
			Go(100, 58.5f, 60);
			Assert.False(bison.GetAbility<AgressiveAbility>().active);
			Assert.Equal(100, Hp(P));

			Commands.Run("click Attack");
			Engine.RunFrames(150);
			Assert.Equal(70, Hp(bison));
			Assert.True(bison.GetAbility<AgressiveAbility>().activated);
			Assert.False(bison.GetAbility<PeacefulAbility>().active);
			Assert.True(Hp(P) < 100);
		}

		[Fact]
		public void TheBossShowsWhenNearChasesThenWalksBackToItsSpawnPoint()
		{
			Go(150, -143, 150);
			var bear = Assert.Single(Out("Bosses"));
			var agressive = bear.GetAbility<AgressiveAbility>();
			Assert.True(agressive.activated);
			// Walked away north: 40 m from where the chase began, the bear lets go.
			float far = 0;
			for (int i = 0; i < 25; i++)
			{
				Go(150, P.transform.position.z + 2, 50);
				far = Mathf.Max(far, From(bear, 150, -150));
			}
			Assert.False(agressive.activated);
			Assert.True(far > 20);

			Engine.RunFrames(1500);
			Assert.InRange(From(bear, 150, -150), 0, 15.5f);
		}

		[Fact]
		public void CarsDriveTheRoadAndACarWrecksItselfOnWhatItHits()
		{
			var cars = Out("Cars");
			var start = cars.Select(c => c.transform.position.x).ToArray();
			// Standing on the road a quarter of the way from a car to a far point it drives to (no car waits there).
			var path = cars[0].GetAbility<PathFindAbility>();
			for (int i = 0; i < 1000 && (path.target == null || From(cars[0], path.target.position.x, path.target.position.z) < 50); i++)
				Engine.RunFrames(1);
			var ahead = Vector3.Lerp(cars[0].transform.position, path.target.position, 0.25f);
			Go(ahead.x, ahead.z, 1);
			for (int i = 0; i < 2000 && Hp(P) == 100; i++)
				Engine.RunFrames(1);
			// The hit takes 50; regeneration may add a point in the same frame.
			Assert.InRange(Hp(P), 50, 51);
			var wreck = Assert.Single(cars, c => Hp(c) == 0);
			var at = wreck.transform.position;
			Assert.InRange(at.z, -102, -98);
			Assert.True(Mathf.Abs(at.x - start[System.Array.IndexOf(cars, wreck)]) > 5);
			Engine.RunFrames(100);
			Assert.Equal(at, wreck.transform.position);
		}

		[Fact]
		public void EatenBerriesGrowAgainUpToTheirCountAndFlowersFollowThePlayerOffTheWater()
		{
			static int Berries() => Object.FindObjectsOfType<Food>().Count(f => f.name == "Berry(Clone)");
			var berry = Object.FindObjectsOfType<Food>().First(f => f.name == "Berry(Clone)").transform.position;
			Go(berry.x, berry.z - 1, 5);
			Assert.Null(Commands.Run("click Eat"));
			Engine.RunFrames(300);
			Assert.Equal(3, Berries());
			Engine.RunFrames(300);
			Assert.Equal(3, Berries());
			Assert.Contains("spawn group Berries: 3 out", Commands.Screen());

			// The lake's nodes around (40, 40) are tagged water.
			Go(40, 40, 100);
			var flowers = GamePrefabs.Instance.items.Find(g => g.name == "Flowers").spawned;
			Assert.Equal(4, flowers.Count);
			Assert.All(flowers, f => Assert.InRange(Mathf.Max(Mathf.Abs(f.go.transform.position.x - 40), Mathf.Abs(f.go.transform.position.z - 40)), 8.1f, 20));
		}
	}
}
