/*
 * AI tactic for a boss raid. The trigger collects animals that have a BossAbility. Each Act drops
 * bosses with no health left, and while any boss remains in reach it fires both the normal and the
 * super attack. Movement heads for the raid's boss, which is taken from BossRaid when the tactic
 * activates.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using _Project.Code.Gameplay;

namespace Animals.Abilities.AI
{
    public class FightBossTacticsAbility : TacticsAbility, IItemChecker
    {
        public PlayerTriggerCollider trigger;
        public float inRaidPriority = 20f;

        private List<Animal> bosses = new List<Animal>();
        private Animal selectedBoss;
        private AttackAbility attackAbility;
        private SuperAttackAbility superAttackAbility;

        public override void AbilityStart()
        {
            attackAbility = GetAbility<AttackAbility>();
            superAttackAbility = GetAbility<SuperAttackAbility>();

            base.AbilityStart();

            trigger.itemCheckers.Add(this);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // The boss is read once, on activation, so BossRaid.Instance must exist at that point.
            selectedBoss = BossRaid.Instance.boss;

        }

        public override void Act()
        {
            base.Act();

            // Dead bosses are removed first, so the attacks fire only while a living boss is
            // within the trigger.
            bosses.RemoveAll((boss) => boss.GetAbility<Health>().Value <= 0);

            if (bosses.Count > 0)
            {
                attackAbility.Act();
                superAttackAbility.Act();
            }

            if (selectedBoss != null)
            {
                targetPosition = selectedBoss.animalTransform.position;
            }
        }

        public override void CalculatePriority()
        {
            base.CalculatePriority();

            // Keyed by this, so the same inRaidPriority value is set again on every call instead
            // of adding up.
            AddPriorityModifier(this, inRaidPriority);
        }

        public override void CalculateEstimation()
        {
            estimateExecutionTime = 20f;
        }

        public void CheckItem(GameObject item)
        {
            Animal otherAnimal = item.GetComponent<Animal>();
            if (otherAnimal != null)
            {
                BossAbility bossAbility = otherAnimal.GetAbility<BossAbility>();

                // The Contains check stops a boss that re-enters the trigger from being listed
                // twice.
                if (bossAbility != null && !bosses.Contains(otherAnimal))
                {
                    bosses.Add(otherAnimal);
                }
            }
        }

        public void UncheckItem(GameObject item)
        {
            Animal otherAnimal = item.GetComponent<Animal>();
            if (otherAnimal != null)
            {
                bosses.Remove(otherAnimal);
            }
        }
    }
}
