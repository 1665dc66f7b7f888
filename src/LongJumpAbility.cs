/*
 * Passive ability that performs a timed, gravity-bound jump. While grounded it keeps itself in its
 * own deactivator list. Calling Act while inactive launches along the flight angle and removes
 * that self-block. Once active, the refresh loop calls Act each tick to integrate gravity and
 * drain endurance, and every MoveAbility stays blocked. The jump ends when a collision callback,
 * the time limit or running out of endurance adds the self-block back.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[UsesAnimation("jump")]
[TargetRefresh(refreshType = RefreshMask.FixedUpdate)]
[Prefix("Затяжной прыжок", "Long Jump")]
public class LongJumpAbility : PassiveAbility
{
	public Button jumpButton;
	
	public float maxJumpTime = 3f;
	public float collisionStayCoolDown = 1.5f;

	private Vector3 jumpVector;

	public System.Collections.Generic.List<MoveAbility> moveAbilities;

	private Endurance endurance;
	private FlightSpeedAbility speed;
	private FlightDistanceAbility distance;
	private FatigueAbility fatique;
	private FlightVectorAbility vector;
	private float jumpedTime;

	public override void AbilityAwake()
	{
		// Set before the base awake, so turning the ability off does not switch off its
		// GameObject.
		disableAbilityItself = false;
		base.AbilityAwake();
	}

	public override void AbilityStart()
	{
		// Added before base.AbilityStart, so the first state check finds the ability grounded.
		AddDeactivator(this);
		
		moveAbilities = GetAbilities<MoveAbility>();
		endurance = GetAbility<Endurance>();
		speed = GetAbility<FlightSpeedAbility>();
		distance = GetAbility<FlightDistanceAbility>();
		fatique = GetAbility<FatigueAbility>();
		vector = GetAbility<FlightVectorAbility>();

		base.AbilityStart();
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		
		foreach (MoveAbility move in moveAbilities)
		{
			move.AddDeactivator(this);
		}
		
		foreach (Animator anim in animal.animators)
		{
			anim.SetBool("fly",true);
			anim.SetTrigger("jump");
		}
		
		if (!animal.collisionCheckers.Contains(this))
		{
			animal.collisionCheckers.Add(this);
		}

		jumpedTime = Time.time;
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		
		foreach (MoveAbility move in moveAbilities)
		{
			move.RemoveDeactivator(this);
		}
		
		// If another blocker ended the jump, the self-block is added too, so removing that other
		// blocker leaves the ability grounded instead of airborne.
		if (deactivators.Exists(o => o != this))
		{
			AddDeactivator(this);
		}

		animal.collisionCheckers.Remove(this);
		
		foreach (Animator anim in animal.animators)
		{
			anim.SetBool("fly", false);
			anim.transform.localRotation = Quaternion.identity;
		}
	}

	protected override void UpdateState()
	{
		base.UpdateState();
		if (jumpButton != null)
		{
			// Shown only when the ability's sole blocker is itself, meaning grounded and free to
			// jump.
			jumpButton.gameObject.SetActive(deactivators.Count == 1 && deactivators[0] == this);
		}
	}

	public override void Act()
	{
		if (active)
		{
			JumpAct();
		}
		else
		{
			// Starting a jump needs this ability to be its own only blocker, and at least one tick's
			// worth of endurance; with no endurance ability it always may start.
			if (!deactivators.Exists(o => o != this) && (endurance == null || endurance.Value >= fatique.currentFatigue * refreshTime))
			{
				// currentVector is an angle in degrees from horizontal, in local space: 0 gives
				// (0, 0, 1), 90 gives straight up, and 30 gives (0, 0.5, 0.866) before scaling by
				// the speed.
				Vector3  jumpVector = new Vector3(0, Mathf.Sin(vector.currentVector * Mathf.Deg2Rad), Mathf.Cos(vector.currentVector * Mathf.Deg2Rad));
			
				this.jumpVector = jumpVector * speed.currentSpeed;
				
				if (animal.cc != null)
				{
					// Collisions and gravity are switched off so the takeoff step is not stopped
					// at once; landing turns them back on.
					animal.cc.detectCollisions = false;
					animal.useGravity = false;
					animal.cc.Move(animal.animalTransform.TransformDirection(this.jumpVector) * refreshTime);
				}
				else
				{
					animal.rb.velocity = animal.animalTransform.TransformDirection(this.jumpVector);
				}
			
				// Removing the last blocker activates the ability; OnActivate records the takeoff
				// time and registers it for collision callbacks.
				RemoveDeactivator(this);
			}
		}
	}

	public override void AnimalOnCollisionEnter(Collision col)
	{
		animal.animalTransform.LookAt(animal.animalTransform.forward.XZ() + animal.animalTransform.position);

		animal.useGravity = true;
		
		if (animal.cc != null)
		{
			animal.cc.detectCollisions = true;
		}
		
		AddDeactivator(this);
	}

	public override void AnimalOnControllerColliderHit(ControllerColliderHit hit)
	{
		// Touching another CharacterController does not end the jump.
		if (hit.gameObject.GetComponent<CharacterController>() == null)
		{
			animal.animalTransform.LookAt(animal.animalTransform.forward.XZ() + animal.animalTransform.position);
	
			animal.useGravity = true;
	
			if (animal.cc != null)
			{
				animal.cc.detectCollisions = true;
			}

			AddDeactivator(this);
		}
	}

	public override void AnimalOnCollisionStay(Collision col)
	{
		// Ongoing contact ends the jump only after collisionStayCoolDown seconds from takeoff, so
		// the surface being left does not count as a landing.
		if (jumpedTime + collisionStayCoolDown <= Time.time)
		{
			AnimalOnCollisionEnter(col);
		}
	}

	private void JumpAct()
	{
		// Gravity is added to the local-space velocity before it is turned into world space. With
		// a gravity of -9.81 and a tick of 0.02, the vertical part drops by about 0.196 per tick.
		jumpVector += refreshTime * Physics.gravity;
		
		Vector3 moveVector = animal.animalTransform.TransformDirection(jumpVector);

		if (animal.cc != null)
		{
			animal.cc.Move(moveVector * refreshTime);
		}
		else
		{
			animal.rb.velocity = moveVector;
		}
		
		if (jumpedTime + maxJumpTime < Time.time)
		{
			AddDeactivator(this);
		}
		
		if (endurance != null)
		{
			// Endurance drains at currentFatigue per second, scaled by the tick length.
			endurance.Value -= fatique.currentFatigue * refreshTime;

			if (endurance.Value <= 0)
			{
				AddDeactivator(this);
				WallMoveAbility wma = GetAbility<WallMoveAbility>();
				if (wma != null)
				{
					wma.FallOff();
				}
			}
		}

		// Ended in the air, the jump gives back gravity and collisions as a landing does.
		if (!active)
		{
			animal.useGravity = true;
			if (animal.cc != null)
			{
				animal.cc.detectCollisions = true;
			}
		}
	}
}
