/*
 * Maps the owner's level to a table of presets and pushes multipliers onto the animal's movement,
 * attack, health, endurance, satiety and sleepiness abilities, plus an age when the preset names
 * one. Presets come from the balance sheet, or from the inspector list when the sheet gives none.
 * For an IUser animal it watches the user's reactive XP and level. XP reaching the preset
 * threshold resets XP and raises the level, and the level change re-runs ApplyLevel. levelUpBonus
 * keeps how much each multiplier moved at the last application.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UniRx;

namespace Animals.Abilities
{
	public class LevelAbility : Ability
	{
		[Serializable]
		public class LevelPreset
		{
			public Age age;

			[UsedImplicitly]
			public string ageName;

			public float size;
			public int xpToNextLevel;
			public float moveSpeedModifier;
			public float attackModifier;
			public float healthModifier;
			public float enduranceModifier;
			public float satietyModifier;
			public float sleepModifier;

			//doesn't used
			public float regeneration;
		}

		/// <summary>
		/// Each field without a prefix holds the change from the previous application; the prev
		/// fields hold the last applied value. Since these start at 0, the first change equals the
		/// whole modifier. Sleepiness has no entry.
		/// </summary>
		public class LevelUpBonus
		{
			public float speed;
			public float attack;
			public float health;
			public float endurance;
			public float hunger;

			public float prevSpeed;
			public float prevAttack;
			public float prevHealth;
			public float prevEndurance;
			public float prevHunger;
		}

		public LevelUpBonus levelUpBonus;
		
		private UserInfo userInfo;
		public List<LevelPreset> levels;
		[NonSerialized] public LevelPreset currentLevel;
		private bool levelUpped;

		public override void AbilityStart()
		{
			// Created before the subscriptions below, because a level callback runs ApplyLevel,
			// which writes into it.
			levelUpBonus = new LevelUpBonus();
			
			// Presets are reloaded from the balance sheet on start, replacing the list set in the
			// inspector when the sheet has one; index in the list is the level number.
			levels = new List<LevelPreset>(BalanceCoreExtensions.ReadSheet<LevelPreset>(GameManager.balanceSheetId, "Leveling") ?? levels.ToArray());
			foreach (var levelPreset in levels)
			{
				if (levelPreset.ageName != string.Empty)
				{
					// Matches by name, ignoring case. With no match, Find gives null, and
					// ApplyLevel then leaves the age unchanged.
					levelPreset.age = GamePrefabs.Prefabs.playerAges.Find(age => age.name.ToLower().Equals(levelPreset.ageName.ToLower()));
				}
			}
			if (animal is IUser user)
			{
				userInfo = user.GetUserInfo();
				userInfo.xp.Subscribe(OnXPChanged).AddTo(this);
				// Level is copied before subscribing to level changes, so a callback carrying the
				// current value is not counted as a level-up.
				level = userInfo.level.Value;
				userInfo.level.Subscribe(OnLevelChanged).AddTo(this);
			}

			base.AbilityStart();
			ApplyLevel();
		}

		private void OnLevelChanged(int userLevel)
		{
			// True only when the level rose; a drop or an equal value clears it.
			levelUpped = userLevel > level;
			
			level = userInfo.level.Value;
			ApplyLevel();
		}

		private void OnXPChanged(int userXP)
		{
			// currentLevel is null until the first ApplyLevel, so an early XP callback is ignored.
			// With xpToNextLevel 100 and XP set to 130, XP becomes 0, the extra 30 is discarded,
			// and the level goes up by one.
			if (currentLevel != null && userXP >= currentLevel.xpToNextLevel)
			{
				userInfo.xp.Value = 0;
				userInfo.level.Value++;
			}
		}

		private void ApplyLevel()
		{
			LevelPreset prevLevelPreset = null;
			var diff = 0;
			// Past the last preset the modifiers extrapolate linearly by the last step: with 5
			// presets and level 7, diff is 3, so modifier = preset[3] + 4 * (last - preset[3]).
			// Needs at least two presets, or levels[diff] is out of range.
			if (level >= levels.Count)
			{
				currentLevel = levels.LastItem();
				diff = levels.Count - 2;
				prevLevelPreset = levels[diff];
			}
			else
			{
				currentLevel = levels[level];
			}

			if (currentLevel.age != null)
			{
				var ageAbility = animal.GetAbility<AgeAbility>();
				ageAbility.Set(currentLevel.age);
				// Particles play only on a real rise and more than one second after the scene
				// loaded, so restoring a saved level on start shows no effect.
				if (levelUpped && Time.timeSinceLevelLoad > 1)
				{
					ageAbility.SpawnGrowParticles();
				}
			}

			float speedModifier = prevLevelPreset == null 
				? currentLevel.moveSpeedModifier 
				: (level - diff) * (currentLevel.moveSpeedModifier - prevLevelPreset.moveSpeedModifier) + prevLevelPreset.moveSpeedModifier;
			
			var moves = animal.GetAbilities<BaseMoveAbility>();
			// Every BaseMoveAbility on the animal gets the same multiplier, with this ability
			// passed as its source.
			moves.ForEach(move => move.AddMultiplier(this, speedModifier));
			
			levelUpBonus.speed = speedModifier - levelUpBonus.prevSpeed;
			levelUpBonus.prevSpeed = speedModifier;

			float attackModifier = prevLevelPreset == null 
				? currentLevel.attackModifier 
				: (level - diff) * (currentLevel.attackModifier - prevLevelPreset.attackModifier) + prevLevelPreset.attackModifier;
			
			// ApplyLevel expects the animal to have AttackAbility, Health, Endurance, Satiety and
			// Sleepinness; the results are used without null checks.
			AttackAbility attackAbility = animal.GetAbility<AttackAbility>();
			attackAbility.damageMultiplier = attackModifier;
			levelUpBonus.attack = attackModifier - levelUpBonus.prevAttack;
			levelUpBonus.prevAttack = attackModifier;

			float healthModifier = prevLevelPreset == null 
				? currentLevel.healthModifier 
				: (level - diff) * (currentLevel.healthModifier - prevLevelPreset.healthModifier) + prevLevelPreset.healthModifier;
			
			Health healthAbility = animal.GetAbility<Health>();
			healthAbility.maxValueMultiplier = healthModifier;
			// UpdateLevel recomputes the stat's maxValue from this multiplier and the stat's own
			// level field. With baseStats 100, no per-level bonus and a multiplier of 1.5,
			// maxValue becomes 150. The current value is not raised.
			healthAbility.UpdateLevel();
			levelUpBonus.health = healthModifier - levelUpBonus.prevHealth;
			levelUpBonus.prevHealth = healthModifier;

			float enduranceModifier = prevLevelPreset == null 
				? currentLevel.enduranceModifier 
				: (level - diff) * (currentLevel.enduranceModifier - prevLevelPreset.enduranceModifier) + prevLevelPreset.enduranceModifier;
			
			Endurance enduranceAbility = animal.GetAbility<Endurance>();
			enduranceAbility.maxValueMultiplier = enduranceModifier;
			enduranceAbility.UpdateLevel();
			levelUpBonus.endurance = enduranceModifier - levelUpBonus.prevEndurance;
			levelUpBonus.prevEndurance = enduranceModifier;
			
			float hungerModifier = prevLevelPreset == null 
				? currentLevel.satietyModifier 
				: (level - diff) * (currentLevel.satietyModifier - prevLevelPreset.satietyModifier) + prevLevelPreset.satietyModifier;
			
			Satiety hungerAbility = animal.GetAbility<Satiety>();
			hungerAbility.maxValueMultiplier = hungerModifier;
			hungerAbility.UpdateLevel();
			levelUpBonus.hunger = hungerModifier - levelUpBonus.prevHunger;
			levelUpBonus.prevHunger = hungerModifier;

			float sleepModifier = prevLevelPreset == null 
				? currentLevel.sleepModifier 
				: (level - diff) * (currentLevel.sleepModifier - prevLevelPreset.sleepModifier) + prevLevelPreset.sleepModifier;
			
			Sleepinness sleepinessAbility = animal.GetAbility<Sleepinness>();
			sleepinessAbility.maxValueMultiplier = sleepModifier;
			sleepinessAbility.UpdateLevel();
		}
	}
}
