/*
 * Spends venom to poison enemies inside a trigger. The trigger reports objects through CheckItem
 * and UncheckItem, which keep the Health of enemy animals in range. Act plays the animation and
 * starts or restarts a poison entry per target, and Update deals damage from each entry until it
 * expires or its target dies. Venom changes switch the ability's own activator on or off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Prefix("Ядовитая атака", "Poison attack", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(Venom))]
[UsesAnimation("poisonAttack")]
public class PoisonAttack : ActiveAbility, IItemChecker
{
    public Action<PoisonAttack, Health> Attacked;
    public float poisonDuration = 10;
    public float perLevelDurationEncrease = 2;
    public float damagePerSecond = 5;
    /// <summary>
    /// Both the venom cost of one attack and the minimum venom for the activator.
    /// </summary>
    public float neededVenom = 15;
    public PlayerTriggerCollider trigger;
    private Venom venom;
    private List<Health> otherAnimalsHealths;
    private List<PoisonedHealth> poisonedHealths;
    public override void AbilityAwake()
    {
        otherAnimalsHealths = new List<Health>();
        poisonedHealths = new List<PoisonedHealth>();
        disableAbilityItself = false;
        venom = this.GetAbility<Venom>();
        if (venom != null)
        {
            // Activation follows venom only from its first ValueChanged onward.
            venom.ValueChanged += OnVenomChanged;
        }
        else
        {
            Debug.Log("У животного " + animal.name + " нет абилки Venom!");
        }
        base.AbilityAwake();
    }
    public override void AbilityStart()
    {
        base.AbilityStart();
        trigger.itemCheckers.Add(this);
    }
    public override void Act()
    {
        base.Act();
        if (venom)
        {
            venom.Value -= neededVenom;
        }
        animal.animators.ForEach(delegate (Animator animator)
        {
            animator.SetTrigger("poisonAttack");
        });
        foreach (var health in otherAnimalsHealths)
        {
            if (health == null)
            {
                continue;
            }
            PoisonedHealth poisonedHealth = poisonedHealths.Find(o => o.health == health);
            // A new target gets one Death subscription; hitting it again only restarts the timer,
            // so a target poisoned at 0 for 10 s and hit again at 6 stays poisoned until 16.
            if (poisonedHealth == null)
            {
                poisonedHealth = new PoisonedHealth(health);
                health.Death += OnAnimalDies;
                poisonedHealths.Add(poisonedHealth);
            }
            else
            {
                poisonedHealth.startTime = Time.time;
            }
            if (Attacked != null)
            {
                Attacked(this, poisonedHealth.health);
            }
        }
    }
    private void Update()
    {
        for (int i = 0; i < poisonedHealths.Count; i++)
        {
            if (poisonedHealths[i].health == null || (poisonedHealths[i].startTime + poisonDuration < Time.time))
            {
                poisonedHealths.RemoveAt(i);
                // Stepping back keeps the entry shifted into this slot from being skipped.
                i--;
                continue;
            }
            // Scaled by frame time: 5 per second over 10 s deals 50.
            poisonedHealths[i].health.ApplyDamage(this, "Poisoned", damagePerSecond * Time.deltaTime);
        }
    }
    private void OnVenomChanged(StatAbility stat, float delta)
    {
        // With a cost of 15, venom 14 removes the activator and 15 restores it.
        if (venom.Value < neededVenom)
        {
            RemoveActivator(this);
        }
        else
        {
            AddActivator(this);
        }
    }
    private void OnAnimalDies(Health health, string message)
    {
        poisonedHealths.RemoveAll(o => o.health == health);
    }
    public override void UpdateLevel()
    {
        // Adds to the current value: from 10 with increase 2, level 1 gives 12 and a later level 2
        // gives 16.
        poisonDuration += perLevelDurationEncrease * level;
    }
    public void CheckItem(GameObject item)
    {
        var animal = item.GetComponent<Animal>();
        if (animal != null)
        {
            if (animal.side != this.animal.side)
            {
                var health = animal.GetAbility<Health>();
                if (health != null)
                {
                    // Not checked for duplicates; UncheckItem removes one occurrence.
                    otherAnimalsHealths.Add(health);
                }
            }
        }
    }
    public void UncheckItem(GameObject item)
    {
        var animal = item.GetComponent<Animal>();
        if (animal != null)
        {
            if (animal.side != this.animal.side)
            {
                var health = animal.GetAbility<Health>();
                if (health != null)
                {
                    otherAnimalsHealths.Remove(health);
                }
            }
        }
    }

    public class PoisonedHealth
    {
        public Health health;
        /// <summary>
        /// Reset by Act on a repeat hit; Update drops the entry poisonDuration seconds after it.
        /// </summary>
        public float startTime;
        public PoisonedHealth(Health health)
        {
            this.health = health;
            startTime = Time.time;
        }
    }
}
