// Fighting: attack, super attack with its cooldown, poison spending venom, the tongue that eats
// small prey, breaking things; prey bots of another side and a breakable crate ahead of the player,
// and the money a kill pays.
using System.Collections.Generic;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Fighting(GameScene s)
		{
			var player = s.player;
			var model = player.transform.Find("Model");
			T Find<T>(System.Func<T> add) where T : Ability => player.GetComponentInChildren<T>(true) ?? add();

			var attack = player.GetComponentInChildren<AttackAbility>(true);
			attack.trigger = s.trigger;
			attack.perLevelDamage = new[] { 10f, 12f, 14f, 16f, 18f, 20f };
			attack.button = Button("Attack", s.controls, attack.Act);

			// Waits for its activators in its own update, so the inspector keeps it switched on.
			var super = ActiveAbility<SuperAttackAbility>(player, s.controls, "SuperAttack");
			super.disableAbilityItself = false;
			super.triggerCollider = s.trigger;
			Image("Cooldown", super.button.transform, true).gameObject.AddComponent<btnCd>();

			Find(() => Ability<Venom>(player)).statBar ??= StatBar("VenomBar", s.stats);
			ActiveAbility<PoisonAttack>(player, s.controls, "Poison").trigger = s.trigger;

			// The tongue pulls prey to the mouth, where the grab holds it and the eat ability eats it.
			var tongue = ActiveAbility<TongueAbility>(player, s.controls, "Tongue");
			tongue.trigger = s.trigger;
			tongue.tongueBone = Child("Tongue", Child("Head", model, new Vector3(0, 0.8f, 0.5f)).transform).transform;
			var grab = Find(() => Ability<GrabAbility>(player));
			grab.triggerCollider ??= s.trigger;
			grab.mouth ??= Child("#mouth", model, new Vector3(0, 0.7f, 0.6f)).transform;
			var eat = Find(() => ActiveAbility<EatAbility>(player, s.controls, "Eat"));
			eat.trigger ??= s.trigger;
			if (eat.buttonSprite == null)
			{
				eat.buttonSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
				eat.buttonSprite.name = "Eat";
			}

			Ability<BreakAbility>(player);
			Ability<SplashBloodAbility>(player);
			s.prefabs.bloodParticles = new[] { Prefab("Blood") };
			var healthBar = Add<Canvas>(Prefab("HealthBarCanvas"));
			Image("Fill", Panel("Frame", healthBar.transform).transform, true);
			s.prefabs.canvasHealthBar = healthBar;
			// The enemy's bar is shown and hidden by itself, not with the HUD it sits on.
			s.ui.enemyHealthBar.disableParentObject = false;

			Add<GameRewardsController>(Root("GameRewardsController"), g => g.rewards = new List<GameRewardsController.Reward>
			{
				new GameRewardsController.Reward("killPeacefulAnimal", 10),
				new GameRewardsController.Reward("killAgressiveAnimal", 25),
				new GameRewardsController.Reward("killBoss", 100),
				new GameRewardsController.Reward("eatFood", 1),
				new GameRewardsController.Reward("eatSpecialFood", 20),
				new GameRewardsController.Reward("makeChild", 50),
			});

			// Prey: rabbits and a fly small enough for the tongue, on the neutral side.
			GameObject Prey(string name, float size, float health)
			{
				var go = Prefab(name);
				Add<CharacterController>(go, c => { c.height = size; c.radius = size / 2; c.center = new Vector3(0, size / 2, 0); });
				Child("Model", go.transform).AddComponent<Animator>();
				Add<Bot>(go, b => { b.side = Animal.Side.Neutral; b.size = size; });
				Add<Health>(Child("Health", go.transform), h => h.baseStats = h.maxValue = health);
				Add<SplashBloodAbility>(Child("SplashBloodAbility", go.transform));
				Add<HealthBarAbility>(Child("HealthBarAbility", go.transform), h => { h.type = PassiveAbility.RefreshType.Update; h.refreshTime = 0.05f; });
				return go;
			}
			var rabbit = Prey("Rabbit", 1, 30);
			var fly = Prey("Fly", 0.1f, 1);
			Add<Food>(fly, f => { f.size = 0.1f; f.healthRestore = 2; f.satietyRestore = 5; });
			var prey = Root("Prey").transform;
			void Place(GameObject prefab, Vector3 position)
			{
				var copy = Object.Instantiate(prefab, prey);
				copy.name = prefab.name;
				copy.transform.position = position;
			}
			Place(rabbit, new Vector3(0.5f, 0, 6));
			Place(rabbit, new Vector3(3.5f, 0, 6));
			Place(fly, new Vector3(2, 0, 11));

			var crate = Root("Crate");
			crate.transform.position = new Vector3(2, 0, 16);
			Add<BoxCollider>(crate, b => { b.size = Vector3.one; b.center = new Vector3(0, 0.5f, 0); });
			Add<Breakeable>(crate, b => b.mass = 10);
		}
	}
}
