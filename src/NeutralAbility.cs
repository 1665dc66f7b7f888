/*
 * Makes a bot start peaceful and turn aggressive once it is hurt. At start it blocks
 * AgressiveAbility with a deactivator. A Damaged event from Health moves that block onto
 * PeacefulAbility and deactivates this ability.
 */
using System;
using UnityEngine;

[Prefix("Пасиивный бот", "Neutral/passive. Переключает между мирным и агрессивным при получении урона")]
[RequiredAbility(typeof(PeacefulAbility), typeof(AgressiveAbility))]
public class NeutralAbility : Ability {
	
	private Health health;
	private PeacefulAbility peacefulAbility;
	private AgressiveAbility agressiveAbility;
	public override void AbilityStart () {
        base.AbilityStart();
		health = GetAbility<Health>();
		peacefulAbility = GetAbility<PeacefulAbility>();
		agressiveAbility = GetAbility<AgressiveAbility>();
		agressiveAbility.AddDeactivator(this);
		health.Damaged += Rage;
	}

	public void Rage(UnityEngine.Object source, Health health, string message) {
		peacefulAbility.AddDeactivator(this);
		// The deactivator is keyed by this ability, so this lifts exactly the block added at
		// start.
		agressiveAbility.RemoveDeactivator(this);
		AddDeactivator(this);
	}
}
