/*
 * AI tactic that chases and attacks the nearest bot of another side within the view bounds. It
 * sprints while endurance lasts, and wanders when no such bot is in view. Each tick it rebuilds
 * killedAnimals from dead bots within the trigger and passes them to EatTacticsAbility. That
 * tactic reads this list and removes the kill it picks. Its priority grows with missing health and
 * satiety, scaled down compared with eating.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Animals.Abilities.AI;
using _Project.Code.Gameplay;

namespace Animals.Abilities.AI
{
    [RequiredAbility(typeof(AttackAbility), typeof(PredatorAbility))]
    public class HuntTacticsAbility : TacticsAbility, IPathfindTargetRequester, IItemChecker
    {
        public PlayerTriggerCollider trigger;
        public float eatOverHuntPriorityModifier = 1.3f;

        /// <summary>
        /// The list is replaced with a new one on each chase tick, so EatTacticsAbility always
        /// works on the latest set.
        /// </summary>
        public List<Bot> killedAnimals = new List<Bot>();
        private List<Bot> inTriggerBots = new List<Bot>();
        private Health healthAbility;
        private Satiety satietyAbility;
        private Endurance enduranceAbility;
        private SprintAbility sprintAbility;
        private AttackAbility attackAbility;
        private BaseMoveAbility baseMoveAbility;
        private WalkingAroundTacticsAbility walkingAroundTactics;
        private EatTacticsAbility eatTacticsAbility;
        private Bot huntTargetBot;

        public override void AbilityStart()
        {
            base.AbilityStart();
            AddPriorityModifier(this, 1);

            trigger.itemCheckers.Add(this);

            healthAbility = GetAbility<Health>();
            satietyAbility = GetAbility<Satiety>();
            enduranceAbility = GetAbility<Endurance>();
            attackAbility = GetAbility<AttackAbility>();
            sprintAbility = GetAbility<SprintAbility>();
            baseMoveAbility = GetAbility<BaseMoveAbility>();
            walkingAroundTactics = GetAbility<WalkingAroundTacticsAbility>();
            eatTacticsAbility = GetAbility<EatTacticsAbility>();
        }

        public override void Act()
        {
            base.Act();

            // A target that left the view is let go.
            if (huntTargetBot != null && !viewBounds.Contains(huntTargetBot.animalTransform.position))
            {
                huntTargetBot = null;
            }

            if (huntTargetBot == null)
            {
                var nearbyBots = BotManager.Instance.GetBots((bot) => bot.side != animal.side, viewBounds);

                if (nearbyBots.Any())
                {
                    ChoseHuntTarget(nearbyBots);
                }
                else
                {
                    DoFalloffTactics();
                }
            }
            else
            {
                targetPosition = huntTargetBot.animalTransform.position;

                // Only living enemies within the trigger count. Dead ones are left to the eating
                // logic below.
                bool hasEnemies = inTriggerBots.Any((bot) => bot.side != animal.side && bot.GetAbility<Health>().Value > 0);

                if (hasEnemies)
                {
                    attackAbility.Act();
                }

                killedAnimals = inTriggerBots.Where((bot) => bot.GetAbility<Health>().Value <= 0).ToList();
                foreach (var bot in killedAnimals)
                {
                    if (bot != null)
                    {
                        // Dead bots are registered as possible food, so the eat tactic's trigger
                        // list includes them even if no trigger event reported them.
                        eatTacticsAbility.CheckItem(bot.gameObject);
                    }
                }

                // Eating starts only once no living enemy is within reach.
                if (!hasEnemies && killedAnimals.Count > 0)
                {
                    eatTacticsAbility.Act();
                }

                TryUseSprint();
            }
        }

        private void TryUseSprint()
        {
            if (sprintAbility)
            {
                // Sprint stays on while endurance is above 30% of its maximum. With a maximum of
                // 100, it turns off at 30 or below.
                if (enduranceAbility.Value > enduranceAbility.maxValue * 0.3f)
                {
                    sprintAbility.Enable();
                }
                else
                {
                    sprintAbility.Disable();
                }
            }
        }

        private void ChoseHuntTarget(List<Bot> availableBots)
        {
            Dictionary<Bot, float> distancesDictionary = new Dictionary<Bot, float>();
            // Squared distances avoid a square root and keep the same order for comparison.
            availableBots.ForEach(bot => distancesDictionary.Add(bot, (animal.animalTransform.position - bot.animalTransform.position).sqrMagnitude));
            float minDistance = distancesDictionary.Min(bot => bot.Value);
            // The first entry at the minimum distance is chosen. On a tie, which one comes first
            // follows the dictionary's enumeration order.
            var nearestBot = distancesDictionary.First(bot => bot.Value <= minDistance);
            huntTargetBot = nearestBot.Key;
        }

        private void DoFalloffTactics()
        {
            walkingAroundTactics.Act();
            targetPosition = walkingAroundTactics.targetPosition;
            targetRotation = walkingAroundTactics.targetRotation;
        }

        public bool CheckTarget()
        {
            // Only bots of other sides are ever added, including ones that have died but are still
            // within the trigger.
            return inTriggerBots.Any();
        }

        public void CheckItem(GameObject item)
        {
            Bot bot = item.GetComponent<Bot>();
            if (bot != null && bot.side != animal.side)
            {
                inTriggerBots.Add(bot);
            }
        }

        public void UncheckItem(GameObject item)
        {
            Bot bot = item.GetComponent<Bot>();
            if (bot != null)
            {
                inTriggerBots.Remove(bot);
            }
        }


        public override void CalculatePriority()
        {
            base.CalculatePriority();

            RecalculateBounds();
            SetStatPriorityModifier(healthAbility);
            SetStatPriorityModifier(satietyAbility);
        }

        public override void CalculateEstimation()
        {
            if (huntTargetBot != null)
            {
                float distance = Vector3.Distance(animal.animalTransform.position, huntTargetBot.animalTransform.position);
                float moveTime = distance / baseMoveAbility.moveSpeed;
                // For example, 30 health against 10 damage needs 3 attacks. With an attackDelay of
                // 0.5 that takes 3 × 2 = 6 seconds. Moving 20 units at a speed of 5 adds 4
                // seconds, and an eatTime of 3 brings the total to 13 seconds.
                float attackTimes = huntTargetBot.GetAbility<Health>().Value / attackAbility.damage;
                float attackTime = attackTimes * (1.5f + attackAbility.attackDelay);
                float eatTime = GetAbility<EatAbility>().eatTime;
                estimateExecutionTime = moveTime + attackTime + eatTime;
            }
            else
            {
                estimateExecutionTime = UnityEngine.Random.Range(10, 15f);
            }


        }

        private void SetStatPriorityModifier(StatAbility stat)
        {
            // The deficit is divided by 10 and then scaled by eatOverHuntPriorityModifier. For
            // example, health 40 of 100 gives 6 × 1.3 = 7.8, against 60 for the same deficit in
            // EatTacticsAbility.
            float priority = (stat.maxValue - stat.Value) / 10;
            AddPriorityModifier(stat, priority * eatOverHuntPriorityModifier);
        }
    }
}
