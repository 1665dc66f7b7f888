/*
 * Drives ground walking for an animal, turning joystick input or pathfinding output into
 * moveDirection and then into motion through a CharacterController or, when none is set, a
 * Rigidbody. Move scales and clamps that direction, slows uphill travel, adds accumulated gravity
 * on the controller path and yaws the body from the sideways input. Act also tilts the body along
 * the ground found by a downward raycast, and that raycast sets the inWater flag UpdateAnimator
 * reads. While active the ability is registered as a collision checker, so contacts with other
 * animals gather in animalsContacts until Move clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Prefix("Классическое перемещение", "Move", PrefixAttribute.PrefixType.Show)]
[UsesAnimation(tag = "surfaceMove")]
public class MoveAbility : BaseMoveAbility
{
    /// <summary>
    /// Lean in degrees for full forward and full sideways input in RotateModel; it also divides
    /// zRotateOffset, so 30 and 2 turn a 15° lean into a sideways shift of 1.
    /// </summary>
    public float zRotateAngle = 30;
    public float zRotateOffset = 2;
    /// <summary>
    /// Multiplies negative forward input in Move: with 0.3 a full reverse of -1 becomes -0.3.
    /// </summary>
    public float maxMoveBackSpeed = 0.3f;
    /// <summary>
    /// Caps the y part of the look direction in RotateToGround, limiting how far the body can pitch
    /// up a slope.
    /// </summary>
    public float maxUpCoefficient = 0.6f;
    [Header("Move")]
    public bool rotateToGround = false;
    public LayerMask layerMask;
    /// <summary>
    /// In a boss raid fight it applies YZ() to the euler angles and returns; otherwise it casts 1.5
    /// units down from 0.2 above the animal, ignoring triggers, and on a hit turns forward part of
    /// the way toward the surface.
    /// </summary>
    protected void RotateToGround()
    {
        if (rotateToGround)
        {
            if (BossRaid.Instance != null)
            {
                if (BossRaid.Instance.Status == BossRaid.RaidStatus.Fight)
                {
                    animal.animalTransform.localEulerAngles = animal.animalTransform.localEulerAngles.YZ();
                    return;
                }
            }
            RaycastHit hit;
            Ray ray = new Ray(animal.animalTransform.localPosition + Vector3.up * 0.2f, Vector3.down);
            if (Physics.Raycast(ray, out hit, 1.5f, layerMask, QueryTriggerInteraction.Ignore))
            {
                inWater = hit.collider.gameObject.layer == waterLayer;
                // Crossing right with the ground normal gives a forward lying in the surface; the
                // Lerp at deltaTime × 8 turns gradually rather than snapping.
                Vector3 normal = Vector3.Lerp(animal.animalTransform.forward, Vector3.Cross(animal.animalTransform.right, hit.normal).normalized, Time.deltaTime * 8);
                normal.y = Mathf.Min(normal.y, maxUpCoefficient);
                animal.animalTransform.LookAt(animal.animalTransform.position + normal, Vector3.up);
            }
        }
    }
    public bool rotateZ;
    internal Vector3 totalVelocity;
    internal Vector3 trimmedVelocity;
    internal Vector3 gravity;
    internal List<ContactPoint> animalsContacts;
    /// <summary>
    /// Written only when the ray hits, so a miss keeps the previous value.
    /// </summary>
    private bool inWater;
    private int waterLayer;
    protected override void CastPlayerJoystick()
    {
        Vector3 dir = Player.Instance.Joystick;
        moveDirection = new Vector3(dir.x, 0, dir.y);
    }
    protected override void CastBotMovement()
    {
        // When pathfinding is inactive, moveDirection keeps its last value.
        if (pathFindAbility.active)
        {
            Vector3 dir = pathFindAbility.moveDirection;
            moveDirection = dir.XZ();
        }
        Bot bot = animal as Bot;
        if (bot != null && bot.mustLookOnTarget && pathFindAbility.TargetReached && pathFindAbility.target != null)
        {
            Vector3 lookDirection = (pathFindAbility.target.position - transform.position).XZ();
            // LookRotation needs a non-zero direction, so a target straight above or at the animal
            // is skipped.
            if (!lookDirection.Equals(Vector3.zero))
            {
                Quaternion toRot = Quaternion.LookRotation(lookDirection, Vector3.up);
                // Blend factor refreshTime × rotateSpeed / 90: at 0.02 and 90 the bot turns 2% of
                // the remaining angle per call.
                bot.animalTransform.rotation = Quaternion.Lerp(bot.animalTransform.rotation, toRot, refreshTime * rotateSpeed / 90);
            }
        }
    }
    public override void Act()
    {
        base.Act();
        RotateToGround();
    }
    protected override void UpdateAnimator()
    {
        base.UpdateAnimator();
        if (rotateToGround && inWater)
        {
            // This branch runs only in water, so forward is the sign of z; Mathf.Sign gives 1 for
            // zero input. Hard turns add 0.3 on the next line.
            float forward = inWater ? Mathf.Sign(moveDirection.z) : Mathf.Lerp(animal.animators[0].GetFloat("moveForward") - (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0), moveDirection.z, Time.deltaTime * 12);
            for (int i = 0; i < animal.animators.Count; i++)
            {
                Animator animator = animal.animators[i];
                animator.SetFloat("moveForward", forward + (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0));
                if (moveSound != null)
                {
                    // normalizedTime counts past 1 across loops, so the sound plays only near the
                    // start of the state's first cycle.
                    if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.1f)
                    {
                        SoundManager.PlaySound(moveSound, 0.3f, false, animal.animalTransform);
                    }
                }
            }
        }
        // With z 1, x 0.5, speedMultiplier 1 and deltaTime 0.02 this is Lerp(0.7, 1, 0.24) =
        // 0.772.
        float modelForward = Mathf.Lerp(moveDirection.z - (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0), moveDirection.z * speedMultiplier, Time.deltaTime * 12);
        RotateModel(modelForward);
    }
    protected override void Move()
    {
        if (moveDirection.z < 0)
        {
            moveDirection.z *= maxMoveBackSpeed;
        }
        if (moveDirection.magnitude > 1)
        {
            moveDirection.Normalize();
        }
        float slopeCoefficient = 1;
        Vector3 forward = animal.animalTransform.forward;
        // Only uphill facing slows the walk: a body tilted 30° from up gets 1 - 30/90 ≈ 0.67.
        if (forward.y > 0)
        {
            slopeCoefficient = 1 - Vector3.Angle(Vector3.up, animal.animalTransform.up) / 90;
        }
        // Forward is flattened to XZ so speed stays horizontal; with z 1, moveSpeed 4 and the
        // other factors 1 this is 4 units per second.
        totalVelocity = animal.animalTransform.forward.XZ().normalized * moveDirection.z * moveSpeed * speedMultiplier * slopeCoefficient;
        // Uses up this step's contacts with other animals; the walk keeps its own velocity.
        trimmedVelocity = CheckContactedAnimals();
        if (animal.cc != null)
        {
            if (animal.useGravity)
            {
                // Gravity grows each step while airborne and resets once grounded; it is added
                // before the reset, so grounded steps still push down by one step.
                gravity += Physics.gravity * refreshTime;
                totalVelocity += gravity;
                if (animal.cc.isGrounded)
                {
                    gravity = Vector3.zero;
                }
            }
            animal.cc.Move(totalVelocity * refreshTime);
        }
        else
        {
            // The Rigidbody path adds rb.velocity.Y() to the planar velocity; the gravity
            // accumulator is used only with the CharacterController.
            animal.rb.velocity = totalVelocity + animal.rb.velocity.Y();
        }
        // Yaw per step from x input: x 1, rotateSpeed 90 and refreshTime 0.02 give 1.8°.
        animal.animalTransform.localEulerAngles += Vector3.up * moveDirection.x * rotateSpeed * refreshTime;
    }
    /// <summary>
    /// Projects velocity onto each contact's inward direction in turn, stopping once squared speed
    /// falls below 0.1, then empties the list for the next step. Example: (4,0,0) against a contact
    /// with normal (0,0,1) projects to zero.
    /// </summary>
    private Vector3 CheckContactedAnimals()
    {
        Vector3 velocity = totalVelocity;
        foreach (ContactPoint contact in animalsContacts)
        {
            if (velocity.sqrMagnitude < 0.1f)
            {
                break;
            }
            velocity = Vector3.Project(velocity, -contact.normal);
        }
        animalsContacts.Clear();
        return velocity;
    }
    private void RotateModel(float forward)
    {
        if (animal.animators[0] != null && forward > 0 && rotateZ)
        {
            Transform model = animal.animators[0].transform;
            // With zRotateAngle 30, forward 1 and x 0.5 the target lean is -15°.
            float angle = -zRotateAngle * forward * moveDirection.x;
            Vector3 modelEuler = model.localEulerAngles;
            // Euler z reads 0 to 360, so when the current value is 345 the target becomes 345
            // rather than -15 and the Lerp takes the short way.
            if (modelEuler.z > 180)
            {
                angle += 360;
            }
            model.localEulerAngles = Vector3.Lerp(model.localEulerAngles, model.localEulerAngles.XY(angle), Time.deltaTime * 4);
            float offset = model.localEulerAngles.z;
            // Converted back to a signed angle before scaling, so a lean of 345 counts as -15.
            if (offset > 180)
            {
                offset -= 360;
            }
            offset *= zRotateOffset / zRotateAngle;
            model.localPosition = model.localPosition.YZ(offset);
        }
    }
    protected override void OnActivate()
    {
        base.OnActivate();
        animal.useGravity = true;
        foreach (Animator animator in animal.animators)
        {
            if (animator != null)
            {
                animator.SetInteger("moveType", 0);
            }
        }
        // Keeps only the yaw via Y(), clearing pitch and roll left by other movement.
        animal.animalTransform.eulerAngles = animal.animalTransform.eulerAngles.Y();
        animal.collisionCheckers.Add(this);
        totalVelocity = Vector3.zero;
    }
    protected override void OnDeactivate()
    {
        animal.collisionCheckers.Remove(this);
        base.OnDeactivate();
        foreach (Animator animator in animal.animators)
        {
            if (animator != null)
            {
                Transform model = animator.transform;
                model.localRotation = Quaternion.identity;
                // Undoes RotateModel's lean and offset.
                model.localPosition = Vector3.zero;
            }
        }
    }
    public override void ApplyCloudData(Animal.CloudAbilitiesData data)
    {
        moveSpeed = data.baseLevel;
    }
    public override void AbilityAwake()
    {
        animalsContacts = new List<ContactPoint>();
        type = PassiveAbility.RefreshType.FixedUpdate;
        // NameToLayer returns -1 when no layer of that name exists, which leaves inWater false.
        waterLayer = LayerMask.NameToLayer("Water");
        base.AbilityAwake();
    }
    public override void AnimalOnCollisionStay(Collision col)
    {
        Animal otherAnimal = col.collider.GetComponent<Animal>();
        if (otherAnimal != null)
        {
            // Keeps only the first contact point of each collision with an Animal.
            animalsContacts.Add(col.contacts[0]);
        }
    }
}
