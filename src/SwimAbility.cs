/*
 * Moves an animal underwater in three dimensions. The trigger reports water-layer objects:
 * entering lifts the ability's own deactivator, and leaving the last one re-adds it and, when that
 * is the only deactivator, hands movement back through ChangeMoveTypeAbility or restores gravity.
 * While active it deactivates the listed abilities, turns off gravity and steers with eased
 * forward speed, y input for rising and sinking, and x for yaw with banking. CheckButtons swaps
 * the player's dive button and swim controls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Prefix("Плаванье под водой", "Swim/Dive", PrefixAttribute.PrefixType.Show)]
[UsesAnimation(tag = "swimMove")]
public class SwimAbility : BaseMoveAbility, IItemChecker
{
    [Header("Swim")]
    public PlayerTriggerCollider trigger;
    public GameObject diveButton;
    public GameObject controls;
    public List<Ability> abilitiesToDeactivate;
    private BaseMoveAbility move;
    private int waterLayer;
    [SerializeField]
    private List<GameObject> waterObjects;
    private FlyAbility fly;
    private ChangeMoveTypeAbility changeMoveTypeAbility;
    private float currentSwimSpeed;
    public override void AbilityAwake()
    {
        base.AbilityAwake();
        waterObjects = new List<GameObject>();
        waterLayer = LayerMask.NameToLayer("Water");
    }
    public override void AbilityStart()
    {
        // Keeps only abilities this animal owns, before base start runs.
        abilitiesToDeactivate.RemoveAll(a => !animal.abilities.Contains(a));
        base.AbilityStart();
        trigger.itemCheckers.Add(this);
        changeMoveTypeAbility = this.GetAbility<ChangeMoveTypeAbility>();
        fly = this.GetAbility<FlyAbility>();
        if (changeMoveTypeAbility != null)
        {
            // Fallback mover: MoveAbility, else WallMoveAbility, else FlyAbility; looked up only
            // when ChangeMoveTypeAbility exists.
            move = this.GetAbility<MoveAbility>();
            if (move == null)
            {
                move = this.GetAbility<WallMoveAbility>();
                if (move == null)
                {
                    move = this.GetAbility<FlyAbility>();
                }
            }
        }
        PathFindAbility pathFindAbility = this.GetAbility<PathFindAbility>();
        if (pathFindAbility != null)
        {
            pathFindAbility.SetTagAvailability("water", true);
        }
    }
    protected override void OnActivate()
    {
        base.OnActivate();
        foreach (Ability abilityToDeactivate in abilitiesToDeactivate)
        {
            if (abilityToDeactivate != null)
            {
                abilityToDeactivate.AddDeactivator(this);
            }
        }
        animal.useGravity = false;
        foreach (Animator animator in animal.animators)
        {
            animator.SetInteger("moveType", -1);
        }
        CheckButtons();
    }
    protected override void Move()
    {
        // The speed eases toward its target; moveSpeed is applied on the next line.
        currentSwimSpeed = Mathf.Lerp(currentSwimSpeed, moveDirection.z, Time.deltaTime * 4);
        // At deltaTime 0.02 the Lerp moves 8% toward z per step, so from rest full input gives
        // 0.08 after one step.
        Vector3 moveVector = (animal.animalTransform.forward.XZ()).normalized * currentSwimSpeed * moveSpeed;
        Vector3 rotationVector = Vector3.up * moveDirection.y * moveSpeed;
        Vector3 totalVelocity = (moveVector + (rotationVector)) * speedMultiplier;
        animal.animalTransform.eulerAngles += Vector3.up * moveDirection.x * rotateSpeed * refreshTime;
        Vector3 eulerAngles = animal.animalTransform.eulerAngles;
        // Signed angles keep the Lerp from taking the long way, with 350 becoming -10.
        if (eulerAngles.x > 180)
        {
            eulerAngles.x -= 360;
        }
        if (eulerAngles.z > 180)
        {
            eulerAngles.z -= 360;
        }
        // Target pitch is -y × rotateSpeed and roll -x × rotateSpeed: y 0.5 with rotateSpeed 60
        // aims at -30°.
        Vector3 euler = Vector3.Lerp(eulerAngles, animal.animalTransform.eulerAngles.Y() - Vector3.right * moveDirection.y * rotateSpeed - Vector3.forward * moveDirection.x * rotateSpeed, refreshTime * 4);
        animal.animalTransform.eulerAngles = euler;
        if (animal.cc != null)
        {
            animal.cc.Move(totalVelocity * refreshTime);
        }
        else
        {
            // Velocity is replaced in full, vertical part included.
            animal.rb.velocity = totalVelocity;
        }
    }
    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        // The speed ramp restarts from zero on the next dive.
        currentSwimSpeed = 0;
        foreach (Ability abilityToDeactivate in abilitiesToDeactivate)
        {
            if (abilityToDeactivate != null)
            {
                abilityToDeactivate.RemoveDeactivator(this);
            }
        }
        CheckButtons();
    }
    private void CheckButtons()
    {
        if (playerAbility)
        {
            if (active)
            {
                if (diveButton)
                {
                    diveButton.SetActive(false);
                }
                if (controls)
                {
                    controls.SetActive(true);
                }
            }
            else
            {
                if (controls)
                {
                    controls.SetActive(false);
                }
                if (diveButton)
                {
                    // The dive button shows only while some water is in the trigger.
                    diveButton.SetActive(waterObjects.Count > 0);
                }
            }
        }
    }
    public void CheckItem(GameObject item)
    {
        if (item.layer == waterLayer)
        {
            RemoveDeactivator(this);
            waterObjects.Add(item);
            CheckButtons();
        }
    }
    public void UncheckItem(GameObject item)
    {
        if (item.layer == waterLayer)
        {
            waterObjects.Remove(item);
            if (waterObjects.Count == 0)
            {
                AddDeactivator(this);
                // Movement is handed back only when this is the sole deactivator.
                if (deactivators.Count == 1)
                {
                    if (changeMoveTypeAbility != null)
                    {
                        changeMoveTypeAbility.ChangeMoveType(move);
                    }
                    else
                    {
                        animal.useGravity = true;
                    }
                }
            }
            CheckButtons();
        }
    }
    protected override void CastPlayerJoystick()
    {
        Vector3 dir = Player.Instance.Joystick;
        // Unlike walking, joystick z is forward and y is vertical.
        moveDirection = new Vector3(dir.x, dir.y, dir.z);
    }
    protected override void CastBotMovement()
    {
        if (pathFindAbility.active)
        {
            Vector3 dir = pathFindAbility.moveDirection;
            moveDirection = dir;
        }

        if ((animal as Bot).mustLookOnTarget)
        {
            if (pathFindAbility.TargetReached)
            {
                // The look direction is not flattened, so the bot pitches toward the target too.
                Quaternion toRot = Quaternion.LookRotation(pathFindAbility.target.position - transform.position, Vector3.up);
                animal.animalTransform.rotation = Quaternion.Lerp(animal.animalTransform.rotation, toRot, refreshTime * rotateSpeed / 90);
            }
        }
    }
}
