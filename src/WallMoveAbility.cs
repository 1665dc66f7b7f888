/*
 * Lets an animal with a capsule collider crawl over surfaces at any angle. This object is kept at
 * the capsule's front end, or its rear when backing up, and acts as the probe for casts. Each Move
 * drains endurance and sphere-casts ahead, then down, then fans rays from down toward behind,
 * turning the animal to the hit normal. When nothing is hit, the animal falls off until a
 * collision ends the fall.
 */
using UnityEngine;
using System.Collections;

[Prefix("'Тараканье' передвижение", "Работает только с капсульным коллайдером", PrefixAttribute.PrefixType.Show)]
[UsesAnimation("", "", UsesAnimationAttribute.MoveType.All, tag = "surfaceMove")]
public class WallMoveAbility : BaseMoveAbility {
	public LayerMask raycastMask;
	public float enduranceDecrease = 1f;
	public float fallOffButtonShowAngle = 45;
	public GameObject buttonFall;
	
	bool falling;
	Coroutine fallCoroutine;
	private CapsuleCollider capsule;
	private Endurance endurance;
	private Vector3 totalVelocity;
	private float raycastLength;
	private Transform selfTransform;

	public override void AbilityStart()
	{
		base.AbilityStart();
		selfTransform = transform;

		endurance = GetAbility<Endurance>();
		capsule = animal.GetComponent<CapsuleCollider>();

		if (capsule != null)
		{
			// The offset is (height/2 - radius) along forward. With height 2 and radius 0.5, the
			// probe sits 0.5 ahead of center, at the front hemisphere's center.
			selfTransform.localPosition = capsule.center + (capsule.height / 2 - capsule.radius) * Vector3.forward;
		}
		else
		{
			// Without a capsule, the ability stays deactivated because Move relies on it.
			AddDeactivator(animal);
		}
	}

	protected override void OnActivate()
	{
		base.OnActivate();

		foreach (var animator in this.animal.animators)
		{
			if (animator != null)
				animator.SetInteger("moveType", 0);
		}

		animal.useGravity = false;
		animal.collisionCheckers.Add(this);
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		animal.collisionCheckers.Remove(this);
	}

	protected override void Move()
	{
		totalVelocity = animal.animalTransform.forward * moveDirection.z * moveSpeed * speedMultiplier;
		// moveDirection.z scales the offset, so reversing moves the probe to the rear and standing
		// still puts it at the center.
		selfTransform.localPosition = capsule.center + moveDirection.z * (capsule.height / 2 - capsule.radius) * Vector3.forward;

		// While falling, velocity is computed but no cast, turn or movement happens here.
		if (falling) return;

		if (endurance != null)
		{
			endurance.Value -= enduranceDecrease * refreshTime;
		}

		// Reach is one radius plus this step's travel. With radius 0.5, speed 2 and refreshTime
		// 0.02, the reach is 0.54.
		raycastLength = capsule.radius + moveSpeed * speedMultiplier * refreshTime;
		var direction = selfTransform.forward * (moveDirection.z >= 0 ? 1 : -1);
		var ray = new Ray(selfTransform.position, direction);

		var doHit = Physics.SphereCast(ray, capsule.radius * 0.8f, out var hit, raycastLength, raycastMask, QueryTriggerInteraction.Ignore);

		Ray ray2;
		RaycastHit hit2;

		if (doHit)
		{
			// Closer walls turn the animal faster: a radius of 0.5 with a hit at 0.25 gives a
			// factor of 2.
			LerpRotate(hit.normal, capsule.radius / hit.distance);
		}
		else
		{
			ray2 = new Ray(selfTransform.position, transform.up * -1);
			var doHit2 = Physics.SphereCast(ray2, capsule.radius * 0.8f, out hit2, raycastLength, raycastMask, QueryTriggerInteraction.Ignore);

			if (doHit2)
			{
				LerpRotate(hit2.normal, hit2.distance * 2);
			}
			else
			{
				SideRaycasts(moveDirection.z >= 0 ? 1 : -1);
			}
		}

		animal.animalTransform.Rotate(Vector3.up * moveDirection.x * rotateSpeed * refreshTime);

		// Gravity is off while crawling, so one unit along the animal's own down keeps it pressed
		// to the surface.
		totalVelocity -= animal.animalTransform.up;

		if (animal.cc != null)
		{
			animal.cc.Move(totalVelocity * refreshTime);
		}
		else
		{
			animal.rb.velocity = totalVelocity;
		}
	}

	private void SideRaycasts(float direction)
	{
		RaycastHit hit = new RaycastHit();
		var ray2 = new Ray(selfTransform.position, selfTransform.up * -1);
		var step = 1f;
		// The first try points straight down. Each later try tilts 0.2 further toward behind the
		// motion and lengthens the reach, until the step drops below zero.
		while (!(Physics.Raycast(ray2, out hit, raycastLength, raycastMask, 
			QueryTriggerInteraction.Ignore)) && step >= 0)
		{
			ray2.direction = selfTransform.up * -step + selfTransform.forward * (-direction * (1 - step));
			step -= 0.2f;
			raycastLength += moveSpeed * speedMultiplier * refreshTime;
		}

		// If no try hit anything, hit stays default with no collider, so the animal falls.
		if (hit.collider != null)
		{
			// The turn speed adds the ray-to-normal angle in radians; for example, 90° adds about
			// 1.57.
			LerpRotate(hit.normal, hit.distance + Vector3.Angle(ray2.direction, hit.normal) * Mathf.Deg2Rad);
		}
		else
		{
			FallOff();
		}
	}

	private void LerpRotate(Vector3 normal, float speed)
	{
		speed *= speedMultiplier * moveSpeed;
		// Vector3.Lerp clamps its factor to 1, so a large speed snaps straight to the target.
		var targetUp = Vector3.Lerp(animal.animalTransform.up, normal, Time.deltaTime * speed);
		var targetForward = Vector3.Lerp(selfTransform.forward, Vector3.Cross(selfTransform.right, normal), Time.deltaTime * speed);

		animal.animalTransform.LookAt(animal.animalTransform.position + targetForward, targetUp);

		if (buttonFall != null)
		{
			var angle = Vector3.Angle(normal, Vector3.up);
			// The fall button shows on surfaces tilted more than fallOffButtonShowAngle from world
			// up, such as a 90° wall.
			buttonFall.SetActive(angle > fallOffButtonShowAngle);
		}
	}

	public void FallOff()
	{
		if (!falling)
			fallCoroutine = StartCoroutine(FallCoroutine());
	}

	public override void AnimalOnCollisionStay(Collision col)
	{
		// A stopped coroutine never reaches its own gravity reset, so gravity is turned off here
		// instead.
		falling = false;

		if (fallCoroutine != null)
			StopCoroutine(fallCoroutine);

		animal.rb.useGravity = false;
	}

	private IEnumerator FallCoroutine()
	{
		if (buttonFall != null)
			buttonFall.SetActive(false);
		falling = true;
		// Lifts 0.1 along the animal's own up before gravity takes over.
		animal.animalTransform.Translate(Vector3.up * 0.1f);
		animal.animalTransform.eulerAngles = animal.animalTransform.eulerAngles.Y();
		animal.rb.useGravity = true;
		while (falling)
		{
			animal.animalTransform.eulerAngles = animal.animalTransform.eulerAngles.YZ();
			yield return 0;
		}

		animal.rb.useGravity = false;
	}

	protected override void CastPlayerJoystick()
	{
		var fv = Player.Instance.Joystick;
		// The joystick's x steers the turn and its y drives forward or back.
		moveDirection = new Vector3(fv.x, 0, fv.y);
	}

	protected override void CastBotMovement()
	{
		if (pathFindAbility.active)
		{
			var targetDirection = pathFindAbility.moveDirection;
			moveDirection = targetDirection.XZ();
		}

		if ((animal as Bot).mustLookOnTarget && pathFindAbility.TargetReached)
		{
			var rotation = Quaternion.LookRotation(pathFindAbility.target.position - transform.position, Vector3.up);
			// Rotation blends by refreshTime * rotateSpeed / 90 per step toward facing the path
			// target.
			animal.animalTransform.rotation = Quaternion.Lerp(animal.animalTransform.rotation, rotation, refreshTime * rotateSpeed / 90f);
		}
	}
}
