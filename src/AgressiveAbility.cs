/*
 * Makes an animal chase a living player or whoever damaged it, and attack while chasing or while
 * enemies are close. Act picks a target when there is none and gives up once the target is too far
 * from where the chase began. OnDamaged can also set the target from outside Act. The trigger
 * collider calls CheckItem and UncheckItem to keep otherAnimals, the living opposite-side animals
 * inside it. That list, together with activated, decides whether AttackAbility.Act runs each tick.
 */
using System.Collections.Generic;
using UnityEngine;

[TargetRefresh(refreshTime = 2, refreshMin = 0.5f, refreshMax = 5f, preferredRefresh = PassiveAbility.RefreshType.TimedDelay, refreshType = RefreshMask.UpdateOrTimer),
Prefix("Агрессивный", "Agressive", PrefixAttribute.PrefixType.Show), RequiredAbility(typeof(PeacefulAbility), typeof(PathFindAbility), typeof(AttackAbility))]
public class AgressiveAbility : PassiveAbility, IItemChecker
{
	public PlayerTriggerCollider triggerCollider;
	public float agressiveRadius = 20;
	public float letItGoRadius = 30;
	/// <summary>
	/// Box searched for players; a zero size is replaced in AbilityStart by agressiveRadius on each
	/// side, e.g. 20 by 20 by 20.
	/// </summary>
	public Bounds agroBounds;
	public Bounds letItGoBounds;
	float agressiveRadiusSquared;
	float letItGoRadiusSquared;

	Animal agroTarget;
	PeacefulAbility peaceful;
	PathFindAbility pathFinder;
	AttackAbility attackAbility;
	Health health;
	List<MoveAbility> moves;

	public bool activated;

	Vector3 agressiveStartPos;

	public override void AbilityStart()
	{
		base.AbilityStart();
		if (agroBounds.size.sqrMagnitude == 0)
		{
			agroBounds.size = Vector3.one * agressiveRadius;
		}

		if (letItGoBounds.size.sqrMagnitude == 0)
		{
			letItGoBounds.size = Vector3.one * agressiveRadius * 1.2f;
		}

		agressiveRadiusSquared = agressiveRadius * agressiveRadius;
		// Act compares against sqrMagnitude, so the radius is squared once here; letItGoRadius 30
		// gives 900.
		letItGoRadiusSquared = letItGoRadius * letItGoRadius;

		otherAnimals = new List<Animal>();

		peaceful = GetAbility<PeacefulAbility>();
		pathFinder = GetAbility<PathFindAbility>();
		attackAbility = GetAbility<AttackAbility>();
		moves = GetAbilities<MoveAbility>();
		health = GetAbility<Health>();

		if (health != null)
		{
			health.Damaged += OnDamaged;
		}

		pathFinder.needToLookAtTarget = true;

		// Needs triggerCollider assigned in the inspector, or this line throws.
		triggerCollider.itemCheckers.Add(this);
	}

	/// <summary>
	/// Retargets the attacker only while this ability is active and the damage source is an
	/// Ability. It moves the start point here but does not set activated or block the peaceful
	/// ability.
	/// </summary>
	void OnDamaged(Object source, Health health, string message)
	{
		if (active)
		{
			var ability = source as Ability;
			if (ability != null)
			{
				pathFinder.SetTarget(this, ability.animal.animalTransform);
				agroTarget = ability.animal;
				agressiveStartPos = animal.animalTransform.position;
			}
		}
	}

	public override void Act()
	{
		base.Act();
		// A dead target is dropped first so the search below can pick a new one in the same call.
		if (agroTarget != null && agroTarget.GetAbility<Health>().Value <= 0)
		{
			agroTarget = null;
		}

		if (!agroTarget)
		{
			// The search box is recentred on the animal's current position each time, keeping its
			// size.
			agroBounds = new Bounds(animal.animalTransform.position, agroBounds.size);
			var players = OnlineRoomManager.Instance.GetPlayersInBounds(agroBounds);
			// Dead players are removed before the random pick, so only living ones can become the
			// target.
			players.RemoveAll(inBounds => (inBounds as Animal).GetAbility<Health>().Value <= 0);

			agroTarget = players.RandomItem() as Animal;
			if (agroTarget != null)
			{
				activated = true;

				agressiveStartPos = animal.animalTransform.position;
				if (peaceful != null)
				{
					peaceful.AddDeactivator(this);
				}

				pathFinder.SetTarget(this, agroTarget.animalTransform);
			}
		}
		else
		{
			// Distance is taken from the chase start point, not from the animal. With
			// letItGoRadius 30, a target 31 units from the start gives 961, which is over 900, so
			// the chase ends.
			var distance = (agressiveStartPos - agroTarget.animalTransform.position).sqrMagnitude;
			if (distance > letItGoRadiusSquared)
			{
				activated = false;
				agroTarget = null;
				if (peaceful != null)
				{
					peaceful.RemoveDeactivator(this);
				}

				// Pointing the path at the animal's own transform stops the chase in place.
				pathFinder.SetTarget(this, animal.animalTransform);
			}
			else
			{
				pathFinder.SetTarget(this, agroTarget.animalTransform);
			}
		}

		// Attacking continues while any enemy is inside the trigger, even when no chase is active.
		var needAttackers = activated || otherAnimals.Count > 0;
		if (needAttackers)
		{
			attackAbility.Act();
		}
		else
		{
			moves.ForEach(move =>
			{
				move.RemoveDeactivator(this);
			});
		}

		// Overwritten every tick from otherAnimals, which replaces what CheckItem or UncheckItem
		// set.
		pathFinder.targetReached = otherAnimals.Count > 0;
	}

	/// <summary>
	/// Death handler: prunes null and dead entries from otherAnimals.
	/// </summary>
	void RecheckAnimals(Health health, string source)
	{
		otherAnimals.RemoveAll(o => o == null || o.GetAbility<Health>().Value <= 0);
	}

	List<Animal> otherAnimals;

	public void CheckItem(GameObject item)
	{
		if (item.transform == pathFinder.target)
		{
			pathFinder.targetReached = true;
		}

		var animal = item.GetComponent<Animal>();
		// Only other-side animals not already listed are considered, and each is subscribed to
		// Death once when it is added.
		if (animal != null && animal.side != this.animal.side && !otherAnimals.Contains(animal))
		{
			var health = animal.GetAbility<Health>();
			if (health != null && health.Value > 0)
			{
				otherAnimals.Add(animal);
				health.Death += RecheckAnimals;
			}
		}
	}

	public void UncheckItem(GameObject item)
	{
		if (item.transform == pathFinder.target)
		{
			pathFinder.targetReached = false;
		}

		var animal = item.GetComponent<Animal>();
		if (animal != null)
		{
			otherAnimals.Remove(animal);
		}
	}
}
