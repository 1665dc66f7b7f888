/*
 * Keeps a boss near where it spawned. AbilityStart leaves a marker object at the spawn point. When
 * the aggressive ability is not chasing and the boss is further than letGoRadius from the marker,
 * Act sends it back. Enabling and disabling the component turn the ability on and off.
 */
using UnityEngine;

[TargetRefresh(refreshType = RefreshMask.Timer, refreshMin = 0.2f, refreshMax = 5f, refreshTime = 2),
Prefix("Босс", "Boss", PrefixAttribute.PrefixType.Show), RequiredAbility(typeof(AgressiveAbility), typeof(PathFindAbility), typeof(AttackAbility))]
public class BossAbility : PassiveAbility
{
	Transform startPos;
	AgressiveAbility agressiveAbility;
	PathFindAbility pathFindAbility;

	public float letGoRadius = 20;

	public override void AbilityStart()
	{
		base.AbilityStart();
		// A new marker object is made on each start and parented under the map marks container.
		startPos = new GameObject("BossStartPos").transform;
		startPos.position = animal.animalTransform.position;
		startPos.SetParent(GameManager.Instance.mapMarksContainer);
		agressiveAbility = GetAbility<AgressiveAbility>();
		pathFindAbility = GetAbility<PathFindAbility>();
	}

	public override void Act()
	{
		base.Act();
		if (!agressiveAbility.activated)
		{
			// E.g. 25 units from the marker with letGoRadius 20 sends the boss back, with
			// AgressiveAbility passed as the caller of SetTarget.
			var distance = Vector3.Distance(animal.animalTransform.position, startPos.position);
			if (distance > letGoRadius)
			{
				pathFindAbility.SetTarget(agressiveAbility, startPos);
				agressiveAbility.activated = false;
			}
		}
	}

	private void OnEnable()
	{
		OnActivate();
	}

	private void OnDisable()
	{
		OnDeactivate();
	}
}
