/*
 * Makes an animal float and bob on water while it has a MoveAbility; without one, the ability
 * deactivates itself. On start it also allows path finding through "water" tags and remembers the
 * move's rotateToGround. Each Act raycasts down from 10 units above; a Water-layer hit near enough
 * enters the swim state. Swimming slows movement, blocks the listed abilities, turns gravity off,
 * levels pitch and holds the animal at the surface. The activated flag makes entering and leaving
 * happen once each.
 */
using System.Collections.Generic;
using UnityEngine;

[Prefix("Ядовитая", "Poison", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(MoveAbility))]
[TargetRefresh(refreshType = RefreshMask.Updates, preferredRefresh = PassiveAbility.RefreshType.FixedUpdate)]
public class WaterSurfAbility : PassiveAbility
{
	public float speedMultiplier = 0.3f;
	public float sinSpeed = 1;
	public float amplitude = 0.15f;
	public LayerMask layerMask;
	public Ability[] abilitiesToDeactivate;

	int waterLayer;
	float time;
	MoveAbility move;
	bool rotateToGround;
	bool activated;

	float lastSinValue;

	public override void AbilityStart()
	{
		base.AbilityStart();
		waterLayer = LayerMask.NameToLayer("Water");
		var pathFindAbility = GetAbility<PathFindAbility>();

		if (pathFindAbility != null)
		{
			pathFindAbility.SetTagAvailability("water", true);
		}

		move = GetAbility<MoveAbility>();

		if (move != null)
		{
			rotateToGround = move.rotateToGround;
		}
		else
		{
			AddDeactivator(this);
		}
	}

	public override void Act()
	{
		base.Act();

		// Bob height scales with the animal's y scale: 0.15 × 2 gives 0.3. The ray then reaches
		// twice that below the animal.
		var sinOffset = amplitude * animal.animalTransform.localScale.y;
		var raycasts = new List<RaycastHit>(Physics.RaycastAll(transform.position + Vector3.up * 10, Vector3.down, 10 + sinOffset * 2, layerMask, QueryTriggerInteraction.Collide));

		if (raycasts.Exists(o => o.collider.gameObject.layer == waterLayer))
		{
			var hit = raycasts.Find(o => o.collider.gameObject.layer == waterLayer);

			// The animal swims only while the surface plus the offset is at or above it, so rising
			// higher ends swimming.
			if (hit.point.y + sinOffset >= transform.position.y)
			{
				Activate();
				var to = animal.animalTransform.eulerAngles;

				// eulerAngles x runs from 0 to 360, so 350 becomes -10 and the lerp levels pitch
				// the short way.
				if (to.x > 180)
				{
					to.x = to.x - 360;
				}

				animal.animalTransform.rotation = Quaternion.Euler(Vector3.Lerp(to,
					animal.animalTransform.eulerAngles.YZ(), refreshTime));

				if (animal.cc != null)
				{
					// The move lands the animal at the surface plus sinOffset × sin(time ×
					// sinSpeed), bobbing within ±sinOffset.
					animal.cc.Move((hit.point.y - transform.position.y + sinOffset *
				Mathf.Sin(Time.time * sinSpeed)) * Vector3.up);
				}
				else
				{
					animal.animalTransform.Translate((hit.point.y - transform.position.y + sinOffset *
						Mathf.Sin(Time.time * sinSpeed)) * Vector3.up);
				}
			}
			else
			{
				Deactivate();
			}
		}
		else
		{
			Deactivate();
		}
	}

	private void Activate()
	{
		if (!activated)
		{
			move.rotateToGround = false;
			// The multiplier is keyed by this ability, and leaving water sets the same key back to
			// 1.
			move.AddMultiplier(this, speedMultiplier);

			foreach (var ability in abilitiesToDeactivate)
			{
				if (animal.abilities.Contains(ability))
				{
					ability.AddDeactivator(this);
				}
			}

			activated = true;
			animal.useGravity = false;
		}
	}

	private void Deactivate()
	{
		if (activated)
		{
			move.rotateToGround = rotateToGround;
			move.AddMultiplier(this, 1f);

			foreach (var ability in abilitiesToDeactivate)
			{
				if (animal.abilities.Contains(ability))
				{
					ability.RemoveDeactivator(this);
				}
			}

			// Gravity returns only while the move ability is active.
			if (move.active)
			{
				animal.useGravity = true;
			}

			activated = false;
		}
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		// Turning this ability off while swimming undoes every swim change.
		Deactivate();
	}
}
