/*
 * Drives a car between random car points and ends it on hitting an opposite-side animal. On that
 * hit it stops handling collisions, deactivates itself, freezes its rigidbody and disables cc. It
 * deals 50 damage to the victim, schedules its own GameObject for destruction after 120 seconds
 * and applies infinite damage to its own health.
 */
using UnityEngine;

[TargetRefresh(refreshType = RefreshMask.Timer, refreshMin = 0.2f, refreshMax = 5f, refreshTime = 2),
Prefix("Автомобиль", "Car", PrefixAttribute.PrefixType.Show), RequiredAbility(typeof(PathFindAbility))]
public class CarAbility : PassiveAbility
{
	PathFindAbility pathFind;

	public override void AbilityStart()
	{
		base.AbilityStart();
		pathFind = GetAbility<PathFindAbility>();
		pathFind.graphMask = 2;
		animal.collisionCheckers.Add(this);
	}

	public override void Act()
	{
		base.Act();
		// Picks a new point when none is set or the current one is reached; the same point can be
		// drawn again.
		if (pathFind.target == null || pathFind.TargetReached)
		{
			pathFind.SetTarget(this, GamePrefabs.Prefabs.carPoints.RandomItem());
		}
	}

	public override void AnimalOnCollisionEnter(Collision col)
	{
		var animal = col.gameObject.GetComponent<Animal>();
		if (animal != null && animal.side != this.animal.side)
		{
			// Removed first so only the first qualifying collision is handled.
			this.animal.collisionCheckers.Remove(this);
			AddDeactivator(this);
			this.animal.rb.constraints = RigidbodyConstraints.FreezeAll;
			if (this.animal.cc != null)
			{
				this.animal.cc.enabled = false;
			}
			var victimHealth = animal.GetAbility<Health>();
			if (victimHealth != null)
			{
				victimHealth.ApplyDamage(this, "hit by car", 50, false);
			}

			Destroy(gameObject, 120);
			var health = this.animal.GetAbility<Health>();
			if (health != null)
			{
				health.ApplyDamage(this, "broke", float.PositiveInfinity);
			}
		}
	}
}
