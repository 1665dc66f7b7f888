/*
 * An always-ready howl that, on Act, shortens its cooldown with level, sets the movement delay to
 * 3, plays the howl animation and adds Mathf.Infinity to endurance.
 */
using UnityEngine;

[UsesAnimation("howl")]
[Prefix("Вой", "Howl")]
[RequiredAbility(typeof(Endurance))]
public class HowlAbility : ActiveAbility
{

    private Endurance endurance;
    private MoveAbility move;

    public override void AbilityStart()
    {
        base.AbilityStart();
        endurance = GetAbility<Endurance>();
        move = GetAbility<MoveAbility>();
        AddActivator(this);
    }

    public override void Act()
    {
        base.Act();

        // Level 4 gives (60 − 20) / 60 ≈ 0.67.
        buttonCoolDown.CD_multiplier = (60f - 5f * level) / 60f;
        move.delay = 3;
        animal.animators.ForEach(animator => animator.SetTrigger("howl"));
        endurance.Value += Mathf.Infinity;
    }
}
