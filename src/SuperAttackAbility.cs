/*
 * Furious attack that, when off cooldown, spends endurance and damages every enemy inside the
 * trigger collider. It is available only while AttackAbility is active and endurance covers the
 * cost; an animal without Endurance always has enough. Hooks raise Attack once per use, Attacked
 * before each target is hit and Kill when a hit kills. ApplyCloudData replaces damage and cooldown
 * tuning from remote data.
 */
using UnityEngine;
using System;

[UsesAnimation("specialAttack", "", UsesAnimationAttribute.MoveType.All)]
[Prefix("Яростная атака", "Furious attack")]
[RequiredAbility(typeof(AttackAbility))]
public class SuperAttackAbility : ActiveAbility
{
    public Action Attack;

    public Action<SuperAttackAbility, Health> Attacked;

    public Action<Animal> Kill;

    public float enduranceCost = 25;

    public float damage = 100f;

    public float baseCooldown = 20f;

    public float perLevelCoolDownBonus = -1f;

    public float perLevelDamageBonus;

    public PlayerTriggerCollider triggerCollider;

    private AttackAbility attackAbility;

    private Endurance endurance;

    private float lastAttack;

    public override void AbilityAwake()
    {
        base.AbilityAwake();

        attackAbility = this.GetAbility<AttackAbility>();

        endurance = this.GetAbility<Endurance>();
    }

    protected override void OnActiveAbilityUpdate()
    {
        base.OnActiveAbilityUpdate();

        var enoughEndurance = endurance == null || endurance.Value >= this.enduranceCost;

        if (enoughEndurance && attackAbility.active)
        {
            AddActivator(this);
        }
        else
        {
            RemoveActivator(this);
        }
    }

    public override void Act()
    {
        // The cooldown is baseCooldown plus perLevelCoolDownBonus per level, e.g. 20 + (-1 × 5) =
        // 15 seconds at level 5; lastAttack starts at 0, so the first use also waits that long
        // after level load.
        if (lastAttack + baseCooldown + perLevelCoolDownBonus * level > Time.timeSinceLevelLoad)
        {
            return;
        }

        // The early return above skips base.Act, so a blocked press spends nothing.
        lastAttack = Time.timeSinceLevelLoad;

        base.Act();

        if (Attack != null)
        {
            Attack();
        }

        if (endurance != null)
        {
            endurance.Value -= enduranceCost;
        }

        if (buttonCoolDown != null)
        {
            buttonCoolDown.SetTimer(baseCooldown + perLevelCoolDownBonus * level);
        }

        foreach (var animator in animal.animators)
        {
            animator.SetTrigger("specialAttack");
        }

        foreach (var collider in triggerCollider.collidedObjects)
        {
            if (collider == null)
            {
                continue;
            }

            Animal a = collider.GetComponent<Animal>();

            // Only animals of a different side are hit.
            if (a != null && a.side != animal.side)
            {
                Health targetHealth = a.GetAbility<Health>();

                if (targetHealth != null)
                {
                    if (Attacked != null)
                    {
                        Attacked(this, targetHealth);
                    }

                    // isAttack is true so the target plays its attacked sound; Kill fires only for
                    // the blow that brings the target's health to zero or below.
                    if (targetHealth.ApplyDamage(this, "super attack from " + animal.name, damage + perLevelDamageBonus * level, true))
                    {
                        if (Kill != null)
                        {
                            Kill(a);
                        }
                    }
                }
            }
        }
    }

    public override void ApplyCloudData(Animal.CloudAbilitiesData data)
    {
        // Cloud fields map as base level to damage, per-level bonus to damage growth, regeneration
        // to base cooldown and per-level regeneration bonus to cooldown change.
        damage = data.baseLevel;
        perLevelDamageBonus = data.perLevelBonus;
        baseCooldown = data.regeneration;
        perLevelCoolDownBonus = data.perLevelRegenerationBonus;
    }
}
