/*
 * Endurance stat that refills on every tick by an amount set by how hard the current move ability
 * is moving forward. The move ability is cached at start and replaced whenever
 * ChangeMoveTypeAbility reports a new move type, so Act always reads the direction of the active
 * mover.
 */
using UnityEngine;

[Prefix("Выносливость", "Endurance")]
public class Endurance : StatAbility
{
    public float regenRate = 10f;

    public float slowdownSpeedValue = 5f;

    private BaseMoveAbility moveAbility;
    private AttackAbility attackAbility;

    public override void AbilityStart()
    {
        moveAbility = this.GetAbility<BaseMoveAbility>();
        var changeMoveTypeAbility = this.GetAbility<ChangeMoveTypeAbility>();
        if (changeMoveTypeAbility)
        {
            changeMoveTypeAbility.MoveTypeChanged += ChangeMove;
        }

        attackAbility = this.GetAbility<AttackAbility>();

        base.AbilityStart();
    }

    private void ChangeMove(BaseMoveAbility obj)
    {
        moveAbility = obj;
    }

    public override void Act()
    {
        float increase = regenRate;

        // Only the forward component counts: above 0.5 nothing is gained, between 0 and 0.5 half
        // of Regeneration is gained, and at rest the full regenRate is gained; e.g. regenRate 10
        // with refreshTime 0.3 adds 3 per tick while standing.
        float forward = Mathf.Abs(moveAbility.moveDirection.z);

        if (forward > 0)
        {
           if (forward > 0.5f)
                increase = 0;
           else
               increase = Regeneration / 2f;
        }

        Value += increase * refreshTime;
    }

    public void Change(float change)
    {
        Value += change;
    }
}
