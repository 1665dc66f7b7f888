// Survival: the stats fall over time and take health at zero, health comes back while the animal
// is fed, death shows the lose panel and a bot's corpse goes after its delay.
using System;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Survival(GameScene s)
		{
			var player = s.player.transform;
			void Stat<T>(float regeneration) where T : StatAbility
			{
				var stat = player.GetComponentInChildren<T>(true);
				stat.baseRegeneration = regeneration;
				Refresh(stat);
			}
			Stat<Satiety>(-1);
			Stat<WaterStat>(-1.5f);
			Stat<Sleepinness>(-0.3f);
			// Standing refills endurance at its regenRate; a slow walk at half of this.
			Stat<Endurance>(10);

			var sleep = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			sleep.name = "Sleep";
			player.GetComponentInChildren<SleepAbility>(true).sleepSprite = sleep;

			var venom = Ability<Venom>(s.player);
			venom.statBar = StatBar("VenomBar", s.stats);
			var regeneration = Ability<RegenerationAbility>(s.player);
			regeneration.perLevelRegenerationSpeed = new[] { 0.5f, 0.75f, 1f, 1.25f, 1.5f, 2f };
			Refresh(regeneration);

			var lose = s.gameManager.losePanel.transform;
			Button("Resurrect", lose, s.gameManager.Resurrect);
			Button("Restart", lose, s.gameManager.ButtonRestart);

			// A deer out in the field that starves, to leave a corpse.
			var deer = Root("Deer");
			deer.transform.position = new Vector3(-20, 0, -20);
			Add<CharacterController>(deer, c => { c.height = 1; c.radius = 0.5f; c.center = new Vector3(0, 0.5f, 0); });
			Child("Model", deer.transform).AddComponent<Animator>();
			Add<Bot>(deer, b => b.side = Animal.Side.Neutral);
			Refresh(Add<Health>(Child("Health", deer.transform), h => { h.baseStats = h.maxValue = 10; }));
			Refresh(Add<Satiety>(Child("Satiety", deer.transform), h => { h.baseStats = h.maxValue = 5; h.baseRegeneration = -1; }));

			// The refresh the inspector gives a passive ability: the preferred one of its TargetRefresh.
			static void Refresh(PassiveAbility ability)
			{
				var target = (TargetRefreshAttribute)Attribute.GetCustomAttribute(ability.GetType(), typeof(TargetRefreshAttribute));
				ability.type = target.preferredRefresh;
				ability.refreshTime = target.refreshTime;
			}
		}
	}
}
