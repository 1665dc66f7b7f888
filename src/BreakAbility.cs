/*
 * Breaks Breakeable objects the animal hits. When the sibling AttackAbility fires its Attack
 * event, every Breakeable in that ability's trigger is broken with a force along the animal's
 * forward, scaled by the attack damage. While a LongJumpAbility is active, any collision or
 * character-controller hit breaks what it touches with a fixed strength of 1. The attack path only
 * applies when breakOnAttack is set and an AttackAbility exists.
 */
using UnityEngine;

[Prefix("Разрушение", "Smash. Вроде как только для AngryAnimals, но не обязательно")]
public class BreakAbility : Ability {
	private AttackAbility attackAbility;
	private LongJumpAbility longJump;
	public bool breakOnAttack = true;
	public override void AbilityStart () {
		animal.collisionCheckers.Add(this);
		attackAbility = GetAbility<AttackAbility>();
		if (breakOnAttack && attackAbility != null) {
			attackAbility.Attack += OnAttack;
		}
		longJump = GetAbility<LongJumpAbility>();
	}

    protected override void OnActivate() {
        base.OnActivate();
		if (breakOnAttack && attackAbility != null) {
			attackAbility.Attack += OnAttack;
		}
    }

    protected override void OnDeactivate() {
        base.OnDeactivate();
		if (breakOnAttack && attackAbility != null && attackAbility.Attack != null) {
			attackAbility.Attack -= OnAttack;
		}
    }

	private void OnAttack() {
		var colliders = attackAbility.trigger.collidedObjects;
		foreach (var collider in colliders)
		{
			// Unity objects compare equal to null once destroyed, so entries destroyed after
			// entering the trigger are skipped.
			if (collider == null) continue;
			var breakeable = collider.GetComponent<Breakeable>();
			if (breakeable != null) {
				// The damage is used both as the force scale and as the strength, e.g. damage 10
				// facing (0,0,1) gives force (0,0,10) and strength 10.
				breakeable.Break(animal.animalTransform.forward * attackAbility.damage, attackAbility.damage);
			}
		}
	}

    public override void AnimalOnCollisionEnter(Collision col) {
        // Contact breaking only happens mid long jump; without a LongJumpAbility on the animal it
        // never happens.
        if (longJump != null && longJump.active) {
            var breakeable = col.gameObject.GetComponent<Breakeable>();
            if (breakeable != null) {
                // Force comes from the relative collision velocity, not from attack damage.
                breakeable.Break(col.relativeVelocity, 1f);
            }
        }
    }

    public override void AnimalOnControllerColliderHit(ControllerColliderHit hit) {
        if (longJump != null && longJump.active) {
            var breakeable = hit.gameObject.GetComponent<Breakeable>();
            if (breakeable != null) {
                breakeable.Break(hit.moveDirection, 1f);
            }
        }
    }
}
