// Pack: the recruit button makes same-side animals in reach allies, up to the group's size; allies
// follow the player and attack the aggressive animals that go for it, and the group is kept in
// PlayerPrefs. The spawn button, once its bar is full, leaves a spawner whose ally comes after a
// stay on it, up to the pack's size. Three foxes stand beside the path east of the player, at
// z 0.3 and x 6, 7.5 and 9; the info message shows on the HUD. The family (Family below): a mate
// from the pack at Home gives kits, fed kits grow up, and grown kits are kept.
using System.Collections.Generic;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Pack(GameScene s)
		{
			var player = s.player;
			var info = s.gameManager.infoPanel ??= Panel("InfoPanel", s.hud, false);
			s.gameManager.infoText ??= Text("Info", info.transform);

			ActiveAbility<GetAllysAbility>(player, s.controls, "Recruit").triggerCollider = s.trigger;

			// A fox of the player's side: it follows its leader and defends it.
			var fox = Prefab("Fox");
			Add<CharacterController>(fox, c => { c.height = 1; c.radius = 0.5f; c.center = new Vector3(0, 0.5f, 0); });
			Child("Model", fox.transform).AddComponent<Animator>();
			var bot = Add<Bot>(fox, b => b.side = Animal.Side.Ally);
			var foxTrigger = Child("Trigger", fox.transform);
			Add<SphereCollider>(foxTrigger, c => { c.isTrigger = true; c.radius = 1.5f; c.center = new Vector3(0, 0.5f, 0); });
			var foxTriggerCollider = foxTrigger.AddComponent<PlayerTriggerCollider>();
			T FoxAbility<T>(System.Action<T> set = null) where T : Ability => Add(Child(typeof(T).Name, fox.transform), set);
			FoxAbility<Health>(h => h.baseStats = h.maxValue = 50);
			FoxAbility<MoveAbility>(m => m.moveSpeed = 4);
			FoxAbility<PathFindAbility>();
			FoxAbility<PeacefulAbility>();
			FoxAbility<AttackAbility>(a => { a.trigger = foxTriggerCollider; a.damage = 5; });
			FoxAbility<AllyAbility>(a =>
			{
				a.triggerCollider = foxTriggerCollider;
				a.type = PassiveAbility.RefreshType.TimedDelay;
				a.refreshTime = 0.5f;
				a.allyDefenseRadius = 10;
				a.allyDefenseMask = ~0;
			});
			(s.prefabs.allies ??= new List<Bot>()).Add(bot);
			var foxes = Root("Foxes").transform;
			foreach (var x in new[] { 6, 7.5f, 9 })
			{
				var copy = Object.Instantiate(fox, foxes);
				copy.name = fox.name;
				copy.transform.position = new Vector3(x, 0, 0.3f);
			}

			// Spawning allies: the bar fills in 10 s; the spawner is a trigger the player stands on.
			var spawn = ActiveAbility<SpawnAlliesAbility>(player, s.controls, "SpawnAllies");
			spawn.disableAbilityItself = false;
			spawn.buttonSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			spawn.buttonSprite.name = "SpawnAllies";
			spawn.allyPrefab = bot;
			var spawner = Prefab("AlliesSpawner");
			Add<SphereCollider>(spawner, c => { c.isTrigger = true; c.radius = 1; c.center = new Vector3(0, 0.5f, 0); });
			spawn.spawnerPrefab = spawner.AddComponent<AlliesSpawner>();
			var bar = Ability<SpawnAllies>(player);
			bar.statBar = StatBar("AlliesBar", s.stats);
			bar.type = PassiveAbility.RefreshType.Update;
			bar.baseRegeneration = 10;
			var attack = Ability<AllyAttackAbility>(player);
			attack.baseAttack = 5;
			attack.perLevelBonus = 1;
			var health = Ability<AllyHealthAbility>(player);
			health.baseHealth = 50;
			health.perLevelBonus = 10;
			Ability<SizeOfPackAbility>(player);
			Family(s, fox);
		}

		// The family: with a mate from the pack at Home, the make-child button brings two kits (the
		// mate goes); the feed button, with food in the mouth and a kit in reach, fills the kits'
		// satiety, and the third feed grows them up. Grown kits are kept in PlayerPrefs.
		static void Family(GameScene s, GameObject fox)
		{
			var kid = NewAge("Kid", 0.5f);
			var grown = NewAge("Grown", 1, nameof(ChildAbility), nameof(Satiety));

			// A kit is a fox with an age (grown unless born), a satiety that falls and the child's
			// wandering about Home; its age comes before its child ability, as in its prefab.
			var kit = Object.Instantiate(fox, fox.transform.parent);
			kit.name = "Kit";
			Add<AgeAbility>(Child(nameof(AgeAbility), kit.transform), a => { a.ages = new List<Age> { kid, grown }; a.selected = 1; });
			Add<Satiety>(Child(nameof(Satiety), kit.transform), h => { h.baseStats = h.maxValue = 100; h.baseRegeneration = -1; h.type = PassiveAbility.RefreshType.Update; });
			Add<ChildAbility>(Child(nameof(ChildAbility), kit.transform), c => { c.type = PassiveAbility.RefreshType.TimedDelay; c.refreshTime = 2; });
			s.prefabs.allies.Add(kit.GetComponent<Bot>());

			var player = s.player;
			// It switches itself off while its birth coroutine runs, so the inspector keeps its object on.
			var makeChild = ActiveAbility<MakeChildAbility>(player, s.controls, "MakeChild");
			makeChild.disableAbilityItself = false;
			makeChild.triggerCollider = s.trigger;
			makeChild.targetAge = kid;
			makeChild.childsPerBirth = 2;
			s.prefabs.makeChildParticles = Prefab("MakeChildParticles");
			s.prefabs.egg = Prefab("Egg");
			makeChild.eggSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			makeChild.eggSprite.name = "Egg";
			s.prefabs.childGrowUpParticles ??= Prefab("GrowUpParticles");
			Ability<ParentAbility>(player).growUpAge = grown;
			// Its button is wired to Fed, the one thing the ability does.
			var feed = Ability<FeedChildAbility>(player);
			feed.trigger = s.trigger;
			feed.feedIcon = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			feed.feedIcon.name = "FeedChild";
			feed.button = Button("FeedChild", s.controls, feed.Fed);
			Object.FindObjectOfType<GameRewardsController>(true)?.rewards.Add(new GameRewardsController.Reward("makeChild", 50));
		}
	}
}
