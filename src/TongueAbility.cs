/*
 * Catches small enemy animals with the tongue and eats them. As an item checker on the trigger, it
 * adds any animal of another side no larger than maxEatableSize as an activator. Act plays the
 * "tongue" trigger and extends the tongue bone to the first activator over animatorDelay. It then
 * kills the target, strips its colliders and pulls it to the GrabAbility mouth over another
 * animatorDelay before grabbing and eating it. LateUpdate writes the tongue position, and the
 * position of a caught target, each frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TongueAbility : ActiveAbility, IItemChecker
{
	public float maxEatableSize = 0.1f;
	public Transform tongueBone;
	public float animatorDelay = 0.2f;
	public System.Action<Animal> Kill;
	
	public PlayerTriggerCollider trigger;
	public Vector3 tongueOffset;
	public string boneTransformName;

	Vector3 tonguePos;
	Vector3 tongueStartPos;
	EatAbility eatAbility;
	GrabAbility grabAbility;
	Vector3? tongueTargetPos;

	Coroutine actCoroutine;

	Animal target;
	bool targetCatched;


	public override void AbilityStart()
	{
		disableAbilityItself = false;
		base.AbilityStart();
		trigger.itemCheckers.Add(this);
		eatAbility = GetAbility<EatAbility>();
		grabAbility = GetAbility<GrabAbility>();

		// The bone is found by name under the first animator; First throws if no transform has
		// that name.
		if (tongueBone == null)
		{
			var bones = animal.animators[0].transform.GetComponentsInChildren<Transform>();
			tongueBone = bones.First(tr => tr.name.Equals(this.boneTransformName));
		}

		if (tongueBone != null)
		{
			tonguePos = tongueBone.position;
			tongueStartPos = tongueBone.localPosition;
		}
	}

	public override void Act()
	{
		base.Act();
		actCoroutine = StartCoroutine(ActCoroutine());
	}

	void LateUpdate()
	{
		// Applied in LateUpdate so these positions override what animation set earlier in the
		// frame.
		if (tongueTargetPos.HasValue)
		{
			tongueBone.position = tongueTargetPos.Value + tongueOffset;

			if (targetCatched)
			{
				target.animalTransform.position = tongueTargetPos.Value;
			}
		}
	}

	IEnumerator ActCoroutine()
	{
		animal.animators.ForEach(animator =>
		{
			animator.SetTrigger("tongue");
		});

		// Act assumes at least one activator. The first is taken and removed so it is not chosen
		// again.
		target = activators[0] as Animal;

		if (button != null)
		{
			button.gameObject.SetActive(false);
		}
	
		RemoveActivator(target);

		float endTime = Time.time + animatorDelay;
		Transform endTransform = GetAbility<GrabAbility>().mouth;

		while (Time.time <= endTime)
		{
			// Progress runs 0..1 over animatorDelay, so the tongue reaches the prey.
			float progress = (animatorDelay - (endTime - Time.time)) / animatorDelay;
			tongueTargetPos = Vector3.Lerp(tongueBone.parent.position, target.transform.position, progress);
			yield return 0;
		}

		var targetAbilities = target.GetAbilities<Ability>();
		var targetHealth = target.GetAbility<Health>();
		// Infinite damage kills regardless of remaining health. Kill listeners are wrapped so an
		// exception there does not stop the coroutine.
		targetHealth.ApplyDamage(this, string.Empty, float.PositiveInfinity, false, true);
		try
		{
			Kill?.Invoke(target);
		}
		catch (System.Exception e)
		{
			Debug.LogError(e);
		}

		var colliders = target.GetComponents<Collider>();

		// With its colliders destroyed, the body is dragged to the mouth without colliding.
		foreach (var col in colliders)
		{
			Destroy(col);
		}

		targetCatched = true;

		endTime = Time.time + animatorDelay;
		var startPos = target.transform.position;

		while (Time.time <= endTime)
		{
			float progress = (animatorDelay - (endTime - Time.time)) / animatorDelay;
			target.transform.position = Vector3.Lerp(startPos, endTransform.position, progress);
			tongueTargetPos = Vector3.Lerp(startPos, tongueBone.parent.TransformPoint(tongueStartPos), progress);
			yield return null;
		}

		tongueTargetPos = null;
		eatAbility.CheckItem(target.gameObject);

		// The target must carry a Food component; its destroy effect is switched off before it is
		// grabbed and eaten.
		var food = target.GetComponent<Food>();
		food.useDestroyWithEffect = false;
		targetCatched = false;

		grabAbility.Grab(food);
		eatAbility.Eat(food);

		actCoroutine = null;

		// The button returns only if other prey is still in range.
		if (activators.Count > 0 && button != null)
		{
			button.gameObject.SetActive(true);
		}
	}

	public void CheckItem(GameObject item)
	{
		var animal = item.GetComponent<Animal>();

		// With maxEatableSize 0.1, an animal of size 0.1 qualifies but one of size 0.11 does not.
		if (animal != null && animal.side != this.animal.side && animal.size <= maxEatableSize)
		{
			AddActivator(animal);
		}
	}

	public void UncheckItem(GameObject item)
	{
		var animal = item.GetComponent<Animal>();

		if (animal != null)
		{
			RemoveActivator(animal);
		}
	}
}
