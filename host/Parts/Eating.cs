// Eating: the eat button eats food in reach over time, the predator eats corpses, the drink button
// drinks at water, the sleep button sleeps at Home, the grab button carries food home; food, a boar
// and a pond south-west of the player, and Home's den to sleep in.
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Eating(GameScene s)
		{
			var player = s.player;
			var eat = ActiveAbility<EatAbility>(player, s.controls, "Eat");
			eat.trigger = s.trigger;
			eat.buttonSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			eat.buttonSprite.name = "Eat";
			Ability<PredatorAbility>(player).triggerCollider = s.trigger;

			// The drink ability's pivot is the mouth, from where it looks down for water.
			var drink = ActiveAbility<DrinkAbility>(player, s.controls, "Drink");
			drink.trigger = s.trigger;
			drink.raycastLayerMask = LayerMask.GetMask("Water");
			drink.transform.localPosition = new Vector3(0, 0.5f, 0.6f);

			// The grab button takes food in reach into the mouth and drops it on the ground below;
			// with the mouth full the animal can't bite or drink. It stays switched on to let go of
			// what it held once that is gone.
			var grab = ActiveAbility<GrabAbility>(player, s.controls, "Grab");
			grab.disableAbilityItself = false;
			grab.triggerCollider = s.trigger;
			grab.mouth = Child("#mouth", player.transform.Find("Model"), new Vector3(0, 0.7f, 0.6f)).transform;
			grab.releaseRaycastMask = LayerMask.GetMask("Ground");
			grab.buttonImage = grab.button.GetComponent<UnityEngine.UI.Image>();
			grab.grabSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			grab.grabSprite.name = "Grab";
			grab.releaseSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			grab.releaseSprite.name = "Release";
			grab.abilitiesToDeactivate = new System.Collections.Generic.List<Ability> { player.GetComponentInChildren<AttackAbility>(true), drink };

			// Home's den: the player sleeps when inside it.
			Add<BoxCollider>(s.home.gameObject, b => { b.isTrigger = true; b.size = new Vector3(4, 2, 4); b.center = new Vector3(0, 1, 0); });

			// South-west of the player along z -4: two apples, a berry bush that never runs out, a
			// boar to kill and eat, and a pond.
			var food = Root("Food").transform;
			void Item(string name, Vector3 position, float health, float satiety, bool infinite = false)
			{
				var go = Child(name, food, position);
				Add<BoxCollider>(go, b => { b.isTrigger = true; b.size = new Vector3(0.5f, 0.5f, 0.5f); b.center = new Vector3(0, 0.25f, 0); });
				Add<Food>(go, f => { f.size = 0.5f; f.healthRestore = health; f.satietyRestore = satiety; f.infinite = infinite; });
			}
			Item("Apple", new Vector3(-4, 0, -5), 10, 20);
			Item("Apple", new Vector3(-4, 0, -3), 10, 20);
			Item("BerryBush", new Vector3(-8, 0, -4), 5, 10, true);

			var boar = Root("Boar");
			boar.transform.position = new Vector3(-13.5f, 0, -4);
			Add<CharacterController>(boar, c => { c.height = 1; c.radius = 0.5f; c.center = new Vector3(0, 0.5f, 0); });
			Child("Model", boar.transform).AddComponent<Animator>();
			Add<Bot>(boar, b => b.side = Animal.Side.Neutral);
			Add<Health>(Child("Health", boar.transform), h => h.baseStats = h.maxValue = 20);
			Add<Food>(boar, f => { f.size = 1; f.healthRestore = 30; f.satietyRestore = 50; });

			var pond = Root("Pond");
			pond.layer = LayerMask.NameToLayer("Water");
			pond.transform.position = new Vector3(-20, 0, -4);
			Add<BoxCollider>(pond, b => { b.isTrigger = true; b.size = new Vector3(6, 0.4f, 6); b.center = new Vector3(0, -0.2f, 0); });
		}
	}
}
