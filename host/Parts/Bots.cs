// A living world: the A* grid (water and home tagged, a road graph for cars), the BotManager with
// its areas (animals in the north-west forest, a ring of graph points around the player, a boss in
// the south-east, cars on the road at z -100, and "Birds", whose container holds no point), the bot
// prefabs made from their DefaultBot settings, and spawn groups: berries on points, flowers on grid
// nodes. Bot tactics: lynxes south-east of the start at (60, -40), led by a strategy that draws
// eat, hunt, idle or wander by priority, with mushrooms about their den.
using System.Collections.Generic;
using Animals.Abilities.AI;
using Pathfinding;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Bots(GameScene s)
		{
			// Awake at once, as the A* object runs before the scripts that read its graph.
			var astar = new GameObject("AstarPath").AddComponent<AstarPath>();
			var ground = new GridGraph(Vector3.zero, 100, 100, 4);
			void Tag(GridGraph graph, Vector3 center, float size, uint tag)
			{
				foreach (var node in graph.GetNodesInRegion(new Bounds(center, new Vector3(size, 10, size))))
					node.Tag = tag;
			}
			Tag(ground, new Vector3(40, 0, 40), 16, 1);
			Tag(ground, s.home.transform.position, 8, 2);
			astar.tagNames[1] = "water";
			astar.tagNames[2] = "home";
			astar.graphs = new NavGraph[] { ground, new GridGraph(new Vector3(0, 0, -100), 60, 1, 4) };

			DefaultBot Settings(Bot.BotType type, float damage, float health, float speed)
			{
				var d = ScriptableObject.CreateInstance<DefaultBot>();
				d.name = type.ToString();
				d.type = type;
				d.damage = damage;
				d.health = health;
				d.speedCoefficient = speed;
				return d;
			}
			T Part<T>(GameObject bot, System.Action<T> set = null) where T : Component => Add(Child(typeof(T).Name, bot.transform), set);
			const PassiveAbility.RefreshType timed = PassiveAbility.RefreshType.TimedDelay;

			// Every animal bot walks its paths and wanders; fighters also chase and bite.
			Bot Beast(string name, DefaultBot settings, Animal.Side side)
			{
				var go = Prefab(name);
				Add<CharacterController>(go, c => { c.height = 1; c.radius = 0.5f; c.center = new Vector3(0, 0.5f, 0); });
				Child("Model", go.transform).AddComponent<Animator>();
				var bot = Add<Bot>(go, b => { b.side = side; b.mustLookOnTarget = settings.type != Bot.BotType.Peaceful; });
				Part<Health>(go, h => h.baseStats = h.maxValue = settings.health);
				var walk = Part<MoveAbility>(go, m => { m.moveSpeed = 3 * settings.speedCoefficient; m.rotateSpeed = 180; });
				// Beyond the camera's far clip the bot moves along its path without the ground's
				// physics; the switch stays awake to hand back when the player comes near.
				Part<ChangeMoveTypeAbility>(go, c => { c.type = timed; c.refreshTime = 0.5f; });
				Part<AStarMoveAbility>(go, a => { a.mainMoveAbility = walk; a.moveSpeed = walk.moveSpeed; a.rotateSpeed = 180; a.disableAbilityItself = false; });
				Part<PathFindAbility>(go, p => p.nextWaypointDistance = 3);
				Part<PeacefulAbility>(go, p => { p.type = timed; p.refreshTime = 2; });
				Part<SplashBloodAbility>(go);
				// Its body is food once dead.
				Add<Food>(go, f => { f.size = 2; f.healthRestore = 20; f.satietyRestore = 40; });
				if (settings.damage > 0)
				{
					var trigger = Add<PlayerTriggerCollider>(Child("Trigger", go.transform));
					Add<SphereCollider>(trigger.gameObject, c => { c.isTrigger = true; c.radius = 1.5f; c.center = new Vector3(0, 0.5f, 0); });
					Part<AttackAbility>(go, a => { a.trigger = trigger; a.damage = settings.damage; });
					Part<AgressiveAbility>(go, a => { a.type = timed; a.refreshTime = 1; a.triggerCollider = trigger; });
				}
				return bot;
			}
			var elk = Beast("Elk", Settings(Bot.BotType.Peaceful, 0, 40, 0.8f), Animal.Side.Neutral);
			var wolf = Beast("Wolf", Settings(Bot.BotType.Agressive, 10, 60, 0.9f), Animal.Side.Enemy);
			var bison = Beast("Bison", Settings(Bot.BotType.Neutral, 8, 80, 0.7f), Animal.Side.Neutral);
			Part<NeutralAbility>(bison.gameObject);
			var bear = Beast("Bear", Settings(Bot.BotType.Boss, 25, 300, 0.8f), Animal.Side.Enemy);
			// The boss stands guard while unhurt, chases further and is sent home when 15 m away.
			bear.GetComponentInChildren<PeacefulAbility>(true).standPossibility = 0;
			bear.GetComponentInChildren<AgressiveAbility>(true).letItGoRadius = 40;
			Part<BossAbility>(bear.gameObject, b => { b.type = timed; b.refreshTime = 0.5f; b.letGoRadius = 15; });
			s.prefabs.bossPrefab ??= bear;

			// A lynx lives by its tactics: the strategy draws one by priority (eat or hunt when hungry
			// or hurt, else stand and look about or wander over the grid) and switches the others off.
			// It hunts the bots of the other sides in view, bites them and eats their bodies.
			var lynx = Prefab("Lynx");
			Add<CharacterController>(lynx, c => { c.height = 1; c.radius = 0.5f; c.center = new Vector3(0, 0.5f, 0); });
			Child("Model", lynx.transform).AddComponent<Animator>();
			var lynxBot = Add<Bot>(lynx, b => b.side = Animal.Side.Enemy);
			var reach = Add<PlayerTriggerCollider>(Child("Trigger", lynx.transform));
			Add<SphereCollider>(reach.gameObject, c => { c.isTrigger = true; c.radius = 1.5f; c.center = new Vector3(0, 0.5f, 0); });
			Part<Health>(lynx, h => h.baseStats = h.maxValue = 50);
			Part<Satiety>(lynx, st => { st.baseRegeneration = -1; st.type = timed; st.refreshTime = 1; });
			Part<EatAbility>(lynx, e => e.trigger = reach);
			Part<PredatorAbility>(lynx, p => p.triggerCollider = reach);
			Part<AttackAbility>(lynx, a => { a.trigger = reach; a.damage = 10; });
			Part<MoveAbility>(lynx, m => { m.moveSpeed = 5; m.rotateSpeed = 180; });
			Part<PathFindAbility>(lynx, p => { p.nextWaypointDistance = 3; p.needToLookAtTarget = true; });
			Part<StrategyAbility>(lynx, st => { st.type = timed; st.refreshTime = 0.3f; });
			const TacticsGroup roaming = TacticsGroup.Easy | TacticsGroup.Manual;
			T Tactics<T>(TacticsGroup group, float refresh, System.Action<T> set = null) where T : TacticsAbility => Part<T>(lynx, t =>
			{
				t.tacticsGroup = group;
				t.type = timed;
				t.refreshTime = refresh;
				t.viewBounds = new Bounds(Vector3.zero, new Vector3(60, 20, 60));
				set?.Invoke(t);
			});
			Tactics<EatTacticsAbility>(roaming, 0.2f, t => t.trigger = reach);
			Tactics<HuntTacticsAbility>(roaming, 0.2f, t => t.trigger = reach);
			Tactics<IdleTacticsAbility>(roaming | TacticsGroup.WalkingAround, 1);
			Tactics<WalkingAroundTacticsAbility>(roaming | TacticsGroup.WalkingAround, 1);

			// A car drives on the road graph between the car points and wrecks itself on what it hits.
			var carObject = Prefab("Car");
			Add<BoxCollider>(carObject, b => { b.size = new Vector3(2, 1.5f, 4); b.center = new Vector3(0, 0.75f, 0); });
			carObject.AddComponent<Rigidbody>();
			Child("Model", carObject.transform).AddComponent<Animator>();
			var car = Add<Bot>(carObject, b => b.side = Animal.Side.Neutral);
			Part<Health>(carObject, h => h.baseStats = h.maxValue = 100);
			Part<MoveAbility>(carObject, m => { m.moveSpeed = 8; m.rotateSpeed = 180; });
			Part<PathFindAbility>(carObject, p => { p.nextWaypointDistance = 4; p.endReachedDistance = 4; });
			Part<CarAbility>(carObject, c => { c.type = timed; c.refreshTime = 0.5f; });
			var carPoints = Root("CarPoints").transform;
			foreach (var x in new[] { -100f, 0, 100 })
				Child("CarPoint", carPoints, new Vector3(x, 0, -100));
			s.prefabs.carPointsContainer = carPoints;

			Transform Points(string name, IEnumerable<Vector3> positions)
			{
				var container = Root(name).transform;
				foreach (var p in positions)
					Child("Point", container, p);
				return container;
			}
			IEnumerable<Vector3> Forest()
			{
				for (float x = -180; x <= -60; x += 20)
					for (float z = 60; z <= 180; z += 20)
						yield return new Vector3(x, 0, z);
			}
			BotManager.BotArea Area(string name, Transform points, float min, float max, int count, bool destroy, params Bot[] prefabs)
			{
				return new BotManager.BotArea
				{
					name = name, pointsContainer = points, minBotSpawnDistance = min, maxBotSpawnDistance = max,
					maxActiveBots = count, destroyBotsOnDistance = destroy, botsPrefabs = prefabs,
				};
			}
			var meadow = Area("Meadow", null, 20, 90, 2, true, elk);
			meadow.spawnByGraph = true;
			// Empty, as Unity keeps the hidden array, until the graph's nodes fill it.
			meadow.points = new Vector3[0];
			meadow.innerBounds = new Bounds(Vector3.zero, new Vector3(60, 20, 60));
			meadow.outerBounds = new Bounds(Vector3.zero, new Vector3(120, 20, 120));
			Add<BotManager>(Root("BotManager"), b =>
			{
				b.allysPointsContainer = Points("AllyPoints", new[] { new Vector3(6, 0, 12), new Vector3(14, 0, 6) });
				b.botAreas.Add(Area("Animals", Points("AnimalPoints", Forest()), 20, 120, 6, true, elk, wolf, bison));
				b.botAreas.Add(meadow);
				b.botAreas.Add(Area("Bosses", Points("BossPoints", new[] { new Vector3(150, 0, -150) }), 0, 150, 1, false, bear));
				b.botAreas.Add(Area("Cars", carPoints, 0, 150, 2, false, car));
				b.botAreas.Add(Area("Birds", Points("BirdPoints", new Vector3[0]), 20, 120, 3, true, elk));
				b.botAreas.Add(Area("Lynxes", Points("LynxPoints", new[] { new Vector3(56, 0, -36), new Vector3(64, 0, -44) }), 10, 60, 2, true, lynxBot));
			});

			// Berries on points west of the start, kept at three; flowers on free grid nodes around the
			// player, kept at four.
			var berry = Prefab("Berry");
			Add<SphereCollider>(berry, c => { c.isTrigger = true; c.radius = 0.3f; c.center = new Vector3(0, 0.3f, 0); });
			Add<Food>(berry, f => { f.size = 0.3f; f.healthRestore = 5; f.satietyRestore = 10; });
			var berries = Points("BerryPoints", new[] { new Vector3(-6, 0, 4), new Vector3(-6, 0, 7), new Vector3(-6, 0, 10), new Vector3(-9, 0, 4), new Vector3(-9, 0, 7) });
			s.gamePrefabs.items.Add(new GamePrefabs.GameItem
			{
				name = "Berries", tag = "", items = new List<Object> { berry }, pointsContainer = berries,
				spawnAll = false, spawnCount = 3, keepCount = true, storeBounds = true,
			});
			// Mushrooms about the lynxes' den, kept at three.
			var mushroom = Prefab("Mushroom");
			Add<SphereCollider>(mushroom, c => { c.isTrigger = true; c.radius = 0.3f; c.center = new Vector3(0, 0.3f, 0); });
			Add<Food>(mushroom, f => { f.size = 0.3f; f.healthRestore = 5; f.satietyRestore = 30; });
			s.gamePrefabs.items.Add(new GamePrefabs.GameItem
			{
				name = "Mushrooms", tag = "", items = new List<Object> { mushroom }, spawnAll = false, spawnCount = 3, keepCount = true, storeBounds = true,
				pointsContainer = Points("MushroomPoints", new[] { new Vector3(50, 0, -40), new Vector3(54, 0, -48), new Vector3(68, 0, -32), new Vector3(70, 0, -46) }),
			});
			var flower = Prefab("Flower");
			Add<SphereCollider>(flower, c => { c.isTrigger = true; c.radius = 0.2f; });
			s.gamePrefabs.items.Add(new GamePrefabs.GameItem
			{
				name = "Flowers", tag = "", items = new List<Object> { flower }, useGraphData = true,
				spawnAll = false, spawnCount = 4, keepCount = true, storeBounds = true,
				spawnBounds = new Bounds(Vector3.zero, new Vector3(40, 10, 40)),
			});
		}
	}
}
