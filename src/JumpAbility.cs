/*
 * Launches the animal with a set velocity on each Act, spending 10 endurance; the player's version
 * takes its multiplier from perLevelMultiplier.
 */
using UnityEngine;


[UsesAnimation("jump")]
[Prefix("Прыжок", "Лучше использовать LongJump (Затяжной прыжок), больше настроек")]
[RequiredAbility(typeof(MoveAbility))]
public class JumpAbility : ActiveAbility
{
    public float jumpHeight = 5;
    public float jumpLength = 3;
    public float jumpMultiplier = 1;

    public float[] perLevelMultiplier;

    Rigidbody rb;

    MoveAbility moveAbility;

    Endurance endurance;

    public override void AbilityStart()
    {
        base.AbilityStart();

        endurance = GetAbility<Endurance>();

        moveAbility = GetAbility<MoveAbility>();
        rb = animal.GetComponent<Rigidbody>();
        AddActivator(this);

        UpdateLevel();
    }

    public override void Act()
    {
        base.Act();
        endurance.Value -= 10;
        animal.animators.ForEach(animator => animator.SetTrigger("jump"));
        // Velocity is replaced, not added: height 5, length 3 and multiplier 1 give 5 up plus 3
        // along the facing direction.
        rb.velocity = ((Vector3.up * jumpHeight + animal.animalTransform.forward * jumpLength) * jumpMultiplier);
    }

    public override void UpdateLevel()
    {
        base.UpdateLevel();

        // Non-player animals, or an empty table, keep the jumpMultiplier field as set.
        if (playerAbility && (perLevelMultiplier != null) && (perLevelMultiplier.Length > 0))
            jumpMultiplier = perLevelMultiplier[level];
    }
}
