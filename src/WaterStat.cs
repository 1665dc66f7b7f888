/*
 * Thirst stat refreshed on a timed delay of 0.3 seconds within a 0 to 3 range. Once Value is
 * exactly zero, every tick deals damageSpeed times refreshTime to Health with the message
 * "thirst".
 */
using UnityEngine;

[TargetRefresh(refreshType = RefreshMask.UpdateOrTimer, preferredRefresh = PassiveAbility.RefreshType.TimedDelay, refreshMin = 0f, refreshMax = 3f, refreshTime = 0.3f)]
[Prefix("Жажда")]
[RequiredAbility(typeof(DrinkAbility), typeof(Health))]
public class WaterStat : StatAbility
{
    private Health health;

    public float damageSpeed = 0.3f;

    public override void AbilityStart()
    {
        base.AbilityStart();

        health = this.GetAbility<Health>();
    }

    public override void Act()
    {
        base.Act();

        if (Value == 0)
        {
            // With the defaults, each 0.3 second tick deals 0.09 damage, which is 0.3 per second.
            health.ApplyDamage(this, "thirst", damageSpeed * refreshTime, false);
        }
    }
}
