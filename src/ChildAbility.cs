/*
 * Ties a child to its parent and its home. At start it blocks the parent's ally and peaceful
 * abilities and makes the parent path to the child. While the child is active its own peaceful and
 * ally abilities are blocked. Each Act moves one helper object to a random spot around the home's
 * spawn target and paths there.
 */
using UnityEngine;

[TargetRefresh(refreshType = RefreshMask.Timer, refreshMin = 0.2f, refreshMax = 5, refreshTime = 2),
Prefix("Ребенок", "Child", PrefixAttribute.PrefixType.Show), RequiredAbility(typeof(PeacefulAbility), typeof(PathFindAbility), typeof(AllyAbility))]
public class ChildAbility : PassiveAbility
{
	public Home home;
	public Animal parentFemale;
	public ParentAbility parent;

	PathFindAbility pathFindAbility;
	PeacefulAbility peacefulAbility;
	AllyAbility allyAbility;

	/// <summary>
	/// One helper object reused for every run target.
	/// </summary>
	Transform runTargetTransform;

	PeacefulAbility parentPeacefulAbility;
	AllyAbility parentAllyAbility;
	PathFindAbility parentPathFindAbility;

	public float eatFoodRadius = 0.5f;

	public override void AbilityAwake()
	{
		base.AbilityAwake();
		pathFindAbility = GetAbility<PathFindAbility>();
		peacefulAbility = GetAbility<PeacefulAbility>();
		allyAbility = GetAbility<AllyAbility>();
	}

	/// <summary>
	/// Also run by ForceStart, so it may run more than once; each run adds deactivators again and
	/// keeps the one run-target object.
	/// </summary>
	public override void AbilityStart()
	{
		base.AbilityStart();
		if (parentFemale != null)
		{
			parentAllyAbility = parentFemale.GetAbility<AllyAbility>();
			// The parent must have AllyAbility, PeacefulAbility and PathFindAbility, or these
			// calls throw.
			parentAllyAbility.AddDeactivator(this);

			parentPeacefulAbility = parentFemale.GetAbility<PeacefulAbility>();
			parentPeacefulAbility.AddDeactivator(this);

			parentPathFindAbility = parentFemale.GetAbility<PathFindAbility>();
			parentPathFindAbility.SetTarget(this, transform);
		}

		if (home != null)
		{
			if (runTargetTransform == null)
				runTargetTransform = new GameObject("childRunTarget").transform;
			runTargetTransform.position = home.spawnObjectsTarget.position;
		}
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		peacefulAbility.AddDeactivator(this);
		allyAbility.AddDeactivator(this);
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		peacefulAbility.RemoveDeactivator(this);
		allyAbility.RemoveDeactivator(this);
	}

	public void ForceStart()
	{
		AbilityStart();
	}

	public override void Act()
	{
		base.Act();
		if (home != null)
		{
			// Each offset lies in the range minus to plus eatFoodRadius, so with 0.5 the spot is
			// within a 1 by 1 square; height is unchanged.
			var randX = Random.Range(-1f, 1f) * eatFoodRadius;
			var randZ = Random.Range(-1f, 1f) * eatFoodRadius;
			// Relies on AbilityStart having run while home was set, since that creates
			// runTargetTransform.
			runTargetTransform.position = home.spawnObjectsTarget.position + new Vector3(randX, 0, randZ);

			pathFindAbility.SetTarget(this, runTargetTransform);
		}
	}
}
