// Growing: XP items thrown out around the player (a finished task pays them) are picked up and
// raise XP; enough XP raises the level, whose preset scales the stats and names the age the player
// grows to; the XP bar shows "Level N" and a level-up posts the bonuses to the chat panel.
using System.Collections.Generic;
using Animals.Abilities;
using Animals.Missions;
using GameCore;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		// An age of that size that switches off the abilities named.
		static Age NewAge(string name, float scale, params string[] deactivate)
		{
			var age = ScriptableObject.CreateInstance<Age>();
			age.name = name;
			age.Scale = scale;
			age.AbilitiesTypesToDeactivate.AddRange(deactivate);
			return age;
		}

		static partial void Growing(GameScene s)
		{
			// The player's ages: bigger with each; grown up, it is too big to crawl on walls.
			s.prefabs.playerAges = new List<Age> { NewAge("Cub", 1), NewAge("Young", 1.25f), NewAge("Adult", 1.5f, "WallMoveAbility") };
			s.prefabs.xpGainedParticles = Prefab("XPGainedParticles");
			s.prefabs.childGrowUpParticles ??= Prefab("GrowUpParticles");

			var item = Prefab("XPItem");
			Child("Model", item.transform).AddComponent<Animator>();
			var xpItem = Add<XPItem>(item, x => x.fallLayerMask = LayerMask.GetMask("Default", "Ground"));
			Add<XPSpawnController>(Root("XPSpawnController"), c => c.xpItemPrefab = xpItem);
			// A finished task pays its XP.
			foreach (var mission in s.missions.GetComponentsInChildren<Mission>(true))
				foreach (var task in mission.presetTasks)
					task.baseExpa = 7;

			// The first age until the level names another; the level's age is read by its name.
			var ageAbility = Ability<AgeAbility>(s.player);
			ageAbility.ages = s.prefabs.playerAges;
			ageAbility.selected = 0;
			// While the player is a cub, a grown kit of the family follows it as a ghost ally.
			var ghost = Ability<SummonGhostAbility>(s.player);
			ghost.childPlayerAge = s.prefabs.playerAges[0];
			ghost.allyGhostAge = s.prefabs.allies.Find(a => a.name == "Kit").GetComponentInChildren<AgeAbility>(true).ages[1];
			LevelAbility.LevelPreset Level(string age, int xp, float modifier) => new LevelAbility.LevelPreset
			{
				ageName = age, xpToNextLevel = xp, moveSpeedModifier = modifier, attackModifier = modifier, healthModifier = modifier,
				enduranceModifier = modifier, satietyModifier = modifier, sleepModifier = modifier,
			};
			Ability<LevelAbility>(s.player).levels = new List<LevelAbility.LevelPreset>
			{
				Level("Cub", 3, 1), Level("", 4, 1.1f), Level("Young", 5, 1.2f), Level("Adult", 6, 1.3f),
			};

			var bar = Panel("XPBar", s.hud);
			var fill = Image("Fill", bar.transform);
			fill.rectTransform.sizeDelta = new Vector2(300, 20);
			var valueBar = Add<TextValueBar>(bar, b => { b.valueText = Text("Level", bar.transform); b.bar = fill; });
			var chat = Panel("ChatPanel", s.hud);
			var template = Text("Message", chat.transform);
			template.gameObject.SetActive(false);
			var simpleChat = Add<SimpleChatPanel>(chat, c => { c.templateText = template; c.textContainer = (RectTransform)chat.transform; });
			Add<XPToBarConnector>(bar, c => { c.valueBar = valueBar; c.simpleChatPanel = simpleChat; c.producerPridumalMessage = "Level up!"; });
		}
	}
}
