/*
 * Turns a bot into a follower of another animal and fights aggressors near it. SetAlly removes the
 * bot from BotManager, blocks its peaceful ability, sets its side to Ally, targets the leader and
 * registers with the trigger collider; DeleteAlly undoes most of that and sets a given side. While
 * isAlly, Act attacks whenever the enemies list, filled by CheckItem, holds a living entry.
 * Otherwise it scans a sphere for chasing aggressors to target. OnDeath, hooked to the follower's
 * own health, updates the pack count and the leader's ally list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[TargetRefresh(refreshType = RefreshMask.Timer, refreshMin = 0.2f, refreshMax = 5f, refreshTime = 2),
Prefix("Союзник", "Ally", PrefixAttribute.PrefixType.Show), RequiredAbility(typeof(PeacefulAbility), typeof(PathFindAbility), typeof(AttackAbility))]
public class AllyAbility : PassiveAbility, IItemChecker
{
	public float maxPlayerDistance = 30;

	public Action<AllyAbility> BecameAlly;
	public PlayerTriggerCollider triggerCollider;
	public bool isAlly;
	public bool iFuckedWithYou;
	public float allyDefenseRadius;
	public LayerMask allyDefenseMask;

	PathFindAbility pathFindAbility;
	PeacefulAbility peacefulAbility;
	AttackAbility attackAbility;
	Health health;
	Animal ally;

	List<AgressiveAbility> enemies;

	public override void AbilityAwake()
	{
		base.AbilityAwake();
		enemies = new List<AgressiveAbility>();
		pathFindAbility = GetAbility<PathFindAbility>();
		peacefulAbility = GetAbility<PeacefulAbility>();
		attackAbility = GetAbility<AttackAbility>();
		health = GetAbility<Health>();
	}

	/// <summary>
	/// Runs on this follower's own death; it is subscribed in SetAlly.
	/// </summary>
	void OnDeath(Health health, string source)
	{
		// Same condition SetAlly uses to count records, so only player-led followers in that mode
		// lower the pack's spawned count.
		if (ally == Player.Instance && GameManager.Instance.IsAngryAnimal)
		{
			var pack = ally.GetAbility<SizeOfPackAbility>();
			if (pack != null)
			{
				pack.spawned--;
			}
		}

		if (ally != null)
		{
			// Unsubscribes so the handler runs once per SetAlly.
			health.Death -= OnDeath;

			var getAllysAbility = ally.GetAbility<GetAllysAbility>();
			// Assumes the leader has a GetAllysAbility; without one this throws.
			getAllysAbility.allies.Remove(this);
		}
	}

	public override void Act()
	{
		base.Act();
		if (!isAlly)
		{
			return;
		}

		if (pathFindAbility.target == null)
		{
			pathFindAbility.SetTarget(this, ally.transform);
		}

		if (enemies.Count > 0)
		{
			var distance = Vector3.Distance(ally.transform.position, transform.position);
			// A follower more than maxPlayerDistance from its leader, e.g. 35 against 30, stops
			// fighting. Entries return only when the trigger reports them again.
			if (distance > maxPlayerDistance)
			{
				enemies.Clear();
			}

			enemies.RemoveAll(o => o.GetAbility<Health>().Value <= 0);
			if (enemies.Count > 0)
			{
				attackAbility.Act();
			}
		}
		else
		{
			// The target may have no Animal, in which case targetHealth is null.
			var targetAnimal = pathFindAbility.target.GetComponent<Animal>();
			var targetHealth = targetAnimal != null ? targetAnimal.GetAbility<Health>() : null;
			if (pathFindAbility.target == ally.transform || targetAnimal != null && targetHealth.Value == 0)
			{
				// A dead target is let go: the ally is followed unless another enemy is found.
				if (targetHealth.Value == 0) pathFindAbility.SetTarget(this, ally.transform);
				bool allyPresent = false;
				// Origin, radius and cast distance are all allyDefenseRadius and the cast goes
				// upward. If several aggressors qualify, the last one hit becomes the target.
				var colliders = Physics.SphereCastAll(animal.animalTransform.position, allyDefenseRadius, Vector3.up, allyDefenseRadius, allyDefenseMask);
				foreach (var item in colliders)
				{
					var overAnimal = item.collider.GetComponent<Animal>();
					if (overAnimal != null)
					{
						var agressiveAbility = overAnimal.GetAbility<AgressiveAbility>();
						var overHealth = overAnimal.GetAbility<Health>();
						if (agressiveAbility != null && agressiveAbility.activated && overHealth != null && overHealth.Value > 0)
						{
							pathFindAbility.SetTarget(this, overAnimal.transform);
						}
						else if (overAnimal == ally)
						{
							allyPresent = true;
						}
					}
				}
				// If the leader is not among the hits, the follower returns to it, overriding any
				// aggressor picked in the loop.
				if (!allyPresent)
				{
					pathFindAbility.SetTarget(this, ally.transform);
				}
			}
		}
	}

	public void CheckItem(GameObject item)
	{
		if (pathFindAbility.target == item.transform)
		{
			pathFindAbility.targetReached = true;
		}

		var animal = item.GetComponent<Animal>();
		if (animal != null)
		{
			var agressive = animal.GetAbility<AgressiveAbility>();
			var health = animal.GetAbility<Health>();
			// Only aggressors in an active chase and alive are listed. There is no Contains check,
			// so each report adds an entry and UncheckItem removes one.
			if (agressive != null && agressive.activated && health != null && health.Value > 0)
			{
				enemies.Add(agressive);
			}
		}
	}

	public void UncheckItem(GameObject item)
	{
		if (pathFindAbility.target == item.transform)
		{
			pathFindAbility.targetReached = false;
		}

		var animal = item.GetComponent<Animal>();
		if (animal != null)
		{
			var agressive = animal.GetAbility<AgressiveAbility>();
			if (agressive != null)
			{
				enemies.Remove(agressive);
			}
		}
	}

	public void SetAlly(Animal animal)
	{
		// The cast gives null if the animal is not a Bot.
		BotManager.Instance.RemoveBot(this.animal as Bot);

		if (pathFindAbility != null)
		{
			// Lets the follower's paths cross areas tagged home.
			pathFindAbility.SetTagAvailability("home", true);
		}

		if (peacefulAbility != null)
		{
			peacefulAbility.AddDeactivator(this);
		}

		isAlly = true;
		ally = animal;
		this.animal.side = Animal.Side.Ally;
		pathFindAbility.SetTarget(this, ally.transform);
		triggerCollider.itemCheckers.Add(this);

		// Records count only followers of the player in that game mode.
		if (ally == Player.Instance && GameManager.Instance.IsAngryAnimal)
		{
			RecordsCounter.Instance.allies++;
			RecordsCounter.Instance.spawnedAnimals++;
		}

		if (BecameAlly != null)
		{
			BecameAlly(this);
		}
		health.Death += OnDeath;
	}

	/// <summary>
	/// Needs ally set, since the leader's ally list is read. It does not return the bot to
	/// BotManager or reset the home tag.
	/// </summary>
	public void DeleteAlly(Animal.Side newSide)
	{
		if (peacefulAbility != null)
		{
			peacefulAbility.RemoveDeactivator(this);
		}

		triggerCollider.itemCheckers.Remove(this);
		ally.GetAbility<GetAllysAbility>().allies.Remove(this);

		isAlly = false;
		ally = null;
		animal.side = newSide;
		health.Death -= OnDeath;
	}
}
