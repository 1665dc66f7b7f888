/*
 * Delayed melee attack. Act starts a swing: it stamps the time, fires the attack animation
 * trigger, delays movement and spends endurance. OnActiveAbilityUpdate lands the hit in ActAttack
 * once attackDelay has passed. ActAttack damages opposite-side animals in the trigger and raises
 * Attack, Attacked and Kill.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[UsesAnimation("", "", UsesAnimationAttribute.MoveType.All, tag = "attack")
, Prefix("Атака", "Attack", PrefixAttribute.PrefixType.Show)
]
public class AttackAbility : ActiveAbility
{
	public Action<AttackAbility, Health> Attacked;
	public Action Attack;
	public Action<Animal> Kill;

	[HideInInspector]
	public Coroutine showEnemiesHealthCoroutine;

	public float damage = 10f;
	public float damageMultiplier = 1f;
	public float attackDelay = 0.2f;
	public float animationDuration = 0.3f;
	public bool singeAnimalPerAttack = true;
	public float enduranceCost = 5f;

	public float[] perLevelDamage;

	public PlayerTriggerCollider trigger;

	/// <summary>
	/// Negative means no swing is pending; Act sets it and the update resets it to -1.
	/// </summary>
	float attackStartTimer = -1;
	BaseMoveAbility moveAbility;
	Endurance endurance;

	public override void AbilityAwake()
	{
		base.AbilityAwake();
		// The ability activates itself, so it runs without any other activator.
		AddActivator(this);
	}

	public override void AbilityStart()
	{
		base.AbilityStart();
		moveAbility = GetAbility<BaseMoveAbility>();
		endurance = GetAbility<Endurance>();
	}

	protected override void OnActiveAbilityUpdate()
	{
		base.OnActiveAbilityUpdate();
		// A swing started at 10.0 with delay 0.2 lands on the first update at or after 10.2.
		if (attackStartTimer >= 0 && attackStartTimer + attackDelay <= Time.time)
		{
			ActAttack();
			attackStartTimer = -1;
		}
	}

	/// <summary>
	/// With no Endurance component an attack is always allowed; a value equal to the cost is
	/// enough.
	/// </summary>
	bool CheckEndurance()
	{
		if (endurance != null)
		{
			if (endurance.Value >= enduranceCost)
			{
				return true;
			}
			else return false;
		}
		else return true;
	}

	public override void Act()
	{
		// A new attack cannot start while one is still waiting to land, nor without the endurance
		// it costs.
		if (attackStartTimer < 0 && CheckEndurance())
		{
			base.Act();
			attackStartTimer = Time.time;
			animal.animators.ForEach(animator =>
			{
				animator.SetTrigger("attack");
			});
			// Movement waits for the length of the attack animation.
			moveAbility.delay = animationDuration;
			if (endurance != null)
			{
				endurance.Change(-enduranceCost);
			}
		}
	}

	void ActAttack()
	{
		if (Attack != null)
		{
			Attack();
		}
		foreach (var item in trigger.collidedObjects)
		{
			if (item != null)
			{
				var enemy = item.GetComponent<Animal>();
				if (enemy != null && animal.side != enemy.side)
				{
					var enemyHealth = enemy.GetAbility<Health>();
					if (enemyHealth != null)
					{
						// Damage is damage times damageMultiplier, e.g. 10 times 1.5 is 15; the
						// returned flag is used as whether the hit killed.
						var killed = enemyHealth.ApplyDamage(this, "attacked by " + animal.name, damage * damageMultiplier, true);
						if (Attacked != null)
						{
							Attacked(this, enemyHealth);
						}
						if (killed)
						{
							if (Kill != null)
							{
								Kill(enemy);
							}
							// Only a kill stops the loop, so non-lethal hits continue to other
							// animals.
							if (singeAnimalPerAttack)
							{
								break;
							}
						}
					}
					else
					{
						Debug.Log("There is no Health on " + enemy.name + ". Make sure everything is fine.", enemy);
					}
				}
			}
		}
	}

	public override void UpdateLevel()
	{
		base.UpdateLevel();

		// Only the player's copy takes per-level damage, and level must be a valid index into
		// perLevelDamage.
		if (playerAbility) damage = perLevelDamage[level];
	}

	public override void ApplyCloudData(Animal.CloudAbilitiesData data)
	{
		for (int i = 0; i < perLevelDamage.Length; i++)
		{
			// Fills the existing array without resizing it; base 10 and bonus 2 give 10, 12, 14.
			perLevelDamage[i] = data.baseLevel + data.perLevelBonus * i;
		}
	}
}
