/*
 * Hunger stat that, once Value is exactly zero, drains Health on each tick by damageSpeed scaled
 * by the tick length, with the message "starving".
 */
using UnityEngine;

[Prefix("Сытость")]
[RequiredAbility(typeof(Health), typeof(EatAbility))]
public class Satiety : StatAbility
{
    private Health health;

    public float damageSpeed = 1f;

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
            health.ApplyDamage(this, "starving", damageSpeed * refreshTime, false);
        }
    }
}
