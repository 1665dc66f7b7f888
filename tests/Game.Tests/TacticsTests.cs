using System.Linq;
using Animals.Abilities.AI;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Lynxes (Enemy side) live at a den at (60, -40) among mushrooms; their strategy draws eat, hunt,
	// idle or wander by priority. Elsewhere a lynx is placed by hand, with the player near (a bot
	// beyond the camera's 40 m moves without its body, so nothing can bite it).
	public class TacticsTests : TestWorld
	{
		public TacticsTests()
		{
			IntoGame();
		}

		static void Go(float x, float z, int frames)
		{
			Player.Instance.transform.position = new Vector3(x, 0, z);
			Engine.RunFrames(frames);
		}

		static Bot Spawn(string name, float x, float z)
		{
			var prefab = BotManager.Instance.botAreas.SelectMany(a => a.botsPrefabs).First(b => b.name == name);
			return Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.identity);
		}

		static Satiety Fed(Bot bot) => bot.GetAbility<Satiety>();
		static TacticsAbility Current(Bot bot) => Assert.Single(bot.GetAbilities<TacticsAbility>(), t => t.active);

		// Only the tactic T of the wandering group is drawn (the other one weighs nothing).
		static T Only<T>(Bot lynx) where T : TacticsAbility
		{
			lynx.GetAbility<StrategyAbility>().CurrentTacticsGroup = TacticsGroup.WalkingAround;
			Engine.RunFrames(1);
			foreach (var t in lynx.GetAbilities<TacticsAbility>().Where(t => !(t is T)))
				t.AddPriorityModifier(t, 0);
			return lynx.GetAbility<T>();
		}

		[Fact]
		public void HungryLynxesAtTheirDenGoToFoodOrPreyAndEat()
		{
			Go(44, -28, 150);
			var lynxes = GameObject.Find("BotAreasContainer").transform.Find("Lynxes").GetComponentsInChildren<Bot>();
			Assert.Equal(2, lynxes.Length);
			foreach (var lynx in lynxes)
				Fed(lynx).Value = 10;
			for (int i = 0; i < 1500 && lynxes.All(l => Fed(l).Value < 30); i++)
				Engine.RunFrames(1);
			Assert.Contains(lynxes, l => Fed(l).Value >= 30);
			Assert.Contains("Lynx(Clone) at", Commands.Screen());
			Assert.Contains(" tactic ", Commands.Screen());
		}

		[Fact]
		public void AHungryLynxWithNoFoodInViewHuntsTheNearestBotOfAnotherSideKillsAndEatsIt()
		{
			Player.Instance.transform.position = new Vector3(124, 0, -28);
			var lynx = Spawn("Lynx", 130, -20);
			var wolf = Spawn("Wolf", 126, -20);
			var elk = Spawn("Elk", 136, -20);
			Engine.RunFrames(1);
			Fed(lynx).Value = 10;
			for (int i = 0; i < 1500 && elk != null; i++)
				Engine.RunFrames(1);
			Assert.True(elk == null);
			Assert.InRange(Fed(lynx).Value, 30, 100);
			Assert.Equal(60, wolf.GetAbility<Health>().Value);
		}

		[Fact]
		public void AHungryLynxWithNoFoodAndNoPreyInViewFallsBackToWanderingAndKeepsGoing()
		{
			var errors = 0;
			Application.LogCallback count = (_, _, type) => errors += type == LogType.Exception || type == LogType.Error ? 1 : 0;
			Application.logMessageReceived += count;
			var lynx = Spawn("Lynx", 150, 0);
			Engine.RunFrames(1);
			Fed(lynx).Value = 10;
			var eat = lynx.GetAbility<EatTacticsAbility>();
			float moved = 0;
			for (int i = 0; i < 10; i++)
			{
				var at = lynx.transform.position;
				Engine.RunFrames(60);
				moved += Vector3.Distance(at, lynx.transform.position);
				if (Current(lynx) == eat && eat.targetPosition != null)
					Assert.Equal(2, Mathf.Repeat(eat.targetPosition.Value.x, 4), 2);
			}
			Application.logMessageReceived -= count;
			Assert.True(moved > 10, "moved " + moved);
			Assert.InRange(Fed(lynx).Value, 0, 10);
			Assert.Equal(0, errors);
		}

		// A lynx that cannot hunt wanders while it finds no food.
		[Fact]
		public void AHungryLynxThatCannotHuntWandersWhileItFindsNoFood()
		{
			var prefab = BotManager.Instance.botAreas.SelectMany(a => a.botsPrefabs).First(b => b.name == "Lynx");
			var lynx = Object.Instantiate(prefab, prefab.transform.parent);
			Object.Destroy(lynx.GetComponentInChildren<HuntTacticsAbility>(true).gameObject);
			Engine.RunFrames(1);
			lynx.transform.SetParent(null);
			lynx.transform.position = new Vector3(150, 0, 0);
			Engine.RunFrames(1);
			Fed(lynx).Value = 10;
			Assert.Equal(0, ErrorsWhile(() => Engine.RunFrames(600)));
			Assert.True(Vector3.Distance(new Vector3(150, 0, 0), lynx.transform.position) > 5);
		}

		// Prey that ran out of view is let go for the nearest one in view.
		[Fact]
		public void AHunterLetsGoOfPreyThatRanOutOfView()
		{
			Player.Instance.transform.position = new Vector3(124, 0, -28);
			var lynx = Spawn("Lynx", 130, -20);
			var elk = Spawn("Elk", 136, -20);
			Engine.RunFrames(1);
			var hunt = lynx.GetAbility<HuntTacticsAbility>();
			hunt.Act();
			elk.transform.position = new Vector3(300, 0, -20);
			var near = Spawn("Elk", 124, -20);
			Engine.RunFrames(1);
			hunt.Act();
			hunt.Act();
			Assert.Equal(near.transform.position, hunt.targetPosition);
		}

		// A wolf bitten before it chased anyone goes for the biter, far from the world's origin too.
		[Fact]
		public void AWolfBittenBeforeItChasedGoesForTheBiter()
		{
			Player.Instance.transform.position = new Vector3(100, 0, -10);
			var wolf = Spawn("Wolf", 100, -8.5f);
			Engine.RunFrames(1);
			Assert.Null(Commands.Run("click Attack"));
			Engine.RunFrames(20);
			Assert.True(wolf.GetAbility<Health>().Value < 60);
			wolf.GetAbility<AgressiveAbility>().Act();
			Assert.Same(Player.Instance.animalTransform, wolf.GetAbility<PathFindAbility>().target);
		}

		// A wandering search still queued as the player leaves for the menu is dropped with its
		// scene: it doesn't run on without the scene's grid.
		[Fact]
		public void AWanderingSearchQueuedAsTheSceneGoesIsDropped()
		{
			Only<WalkingAroundTacticsAbility>(Spawn("Lynx", 150, 0)).Act();
			Assert.Equal(0, ErrorsLeavingForTheMenu());
		}

		[Fact]
		public void AnIdleLynxStandsAndTurnsToARandomHeadingWhileTheOtherTacticsAreOff()
		{
			Player.Instance.transform.position = new Vector3(124, 0, -28);
			var lynx = Spawn("Lynx", 130, -20);
			var idle = Only<IdleTacticsAbility>(lynx);
			Engine.RunFrames(150);
			Assert.Same(idle, Current(lynx));
			Assert.InRange(Vector3.Distance(new Vector3(130, 0, -20), lynx.transform.position), 0, 0.1f);
			Assert.InRange(Mathf.DeltaAngle(lynx.transform.eulerAngles.y, idle.targetRotation.Value.eulerAngles.y), -5, 5);
		}

		[Fact]
		public void AWanderingLynxWalksToRandomNodesOfTheGridInViewOneAfterAnother()
		{
			Player.Instance.transform.position = new Vector3(124, 0, -28);
			var lynx = Spawn("Lynx", 130, -20);
			var walk = Only<WalkingAroundTacticsAbility>(lynx);
			walk.reselectNodePossibility = 0;
			Engine.RunFrames(100);
			var node = walk.targetPosition.Value;
			Assert.Equal(2, Mathf.Repeat(node.x, 4), 2);
			Assert.Equal(2, Mathf.Repeat(node.z, 4), 2);
			Assert.InRange(node.x, 100, 160);
			Assert.InRange(node.z, -50, 10);
			for (int i = 0; i < 1000 && walk.targetPosition == node; i++)
				Engine.RunFrames(1);
			Assert.NotEqual(node, walk.targetPosition.Value);
			Assert.InRange(Vector3.Distance(node, lynx.transform.position), 0, 2);
		}
	}
}
