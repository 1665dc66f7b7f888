/*
 * AI tactic that finds food and eats it. The target comes first from animals that the hunt tactic
 * has killed. Failing that, an asynchronous search looks through item groups that contain Food and
 * keeps items whose bounds meet the view bounds. Food within reach is tracked through the trigger
 * callbacks, and eating starts only while some of it is present. Priority grows with missing
 * health and satiety. Until a target exists, hunting, or wandering if the creature cannot hunt,
 * drives the movement.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Animals.Abilities.AI;
using _Project.Code.Gameplay;

namespace Animals.Abilities.AI
{
    public class EatTacticsAbility : TacticsAbility, IItemChecker, IPathfindTargetRequester
    {
        /// <summary>
        /// This field is static, so every instance shares it, and each AbilityStart rebuilds it
        /// through CheckContainers.
        /// </summary>
        private static List<GamePrefabs.GameItem> foodContainers;
        private List<Food> inTriggerFood = new List<Food>();
        public PlayerTriggerCollider trigger;

        private Health healthAbility;
        private Satiety satietyAbility;
        private EatAbility eatAbility;
        private BaseMoveAbility baseMoveAbility;
        private TacticsAbility falloffTacticsAbility;
        private WalkingAroundTacticsAbility walkingAroundTacticsAbility;
        private HuntTacticsAbility huntTacticsAbility;

        private GamePrefabs.FindItemsJob requestedJob;

        private Food targetFood;

        public override void AbilityStart()
        {
            CheckContainers();

            base.AbilityStart();
            // Keyed by this, so the tactic has a base priority of 1 under the stat deficits added
            // later.
            AddPriorityModifier(this, 1);

            trigger.itemCheckers.Add(this);

            healthAbility = GetAbility<Health>();
            satietyAbility = GetAbility<Satiety>();
            eatAbility = GetAbility<EatAbility>();
            baseMoveAbility = GetAbility<BaseMoveAbility>();
            walkingAroundTacticsAbility = GetAbility<WalkingAroundTacticsAbility>();
            huntTacticsAbility = GetAbility<HuntTacticsAbility>();

            // When there is no hunt tactic, the fallback is the wandering tactic.
            if (huntTacticsAbility)
            {
                falloffTacticsAbility = huntTacticsAbility;
            }
            else
            {
                falloffTacticsAbility = walkingAroundTacticsAbility;
            }
        }

        private static void CheckContainers()
        {
            foodContainers = new List<GamePrefabs.GameItem>();
            foreach (var gameItem in GamePrefabs.Instance.items)
            {
                // A group qualifies when at least one of its entries is a GameObject that carries
                // a Food component.
                if (gameItem.items.Exists((go) =>(go is GameObject)&& (go as GameObject).GetComponent<Food>() != null))
                {
                    foodContainers.Add(gameItem);
                }
            }
        }

        public override void Act()
        {
            base.Act();
            if (targetFood == null)
            {
                // The hunt tactic's kills are tried before any world search.
                if (huntTacticsAbility && huntTacticsAbility.killedAnimals.Count > 0)
                {
                    foreach (var bot in huntTacticsAbility.killedAnimals)
                    {
                        if (bot != null)
                        {
                            var food = bot.GetComponent<Food>();
                            if (food != null)
                            {
                                targetFood = food;
                                // The loop breaks right after removing the kill, because
                                // continuing to enumerate a list that was just changed would
                                // throw.
                                huntTacticsAbility.killedAnimals.Remove(bot);
                                break;
                            }
                        }
                    }
                }

                if (targetFood == null)
                {
                    // Only one search runs at a time. It is polled on each Act until IsDone, and a
                    // random result is taken from it.
                    if (requestedJob == null)
                    {
                        requestedJob = GamePrefabs.Instance.FindAllAsync(foodContainers, item => item.bounds.Intersects(viewBounds));
                    }
                    else if (requestedJob.IsDone)
                    {
                        if (requestedJob.spawnedList.Count > 0)
                        {
                            GamePrefabs.GameItem.Spawned food = requestedJob.spawnedList.RandomItem();

                            if (food.go != null)
                            {
                                targetFood = food.go.GetComponent<Food>();
                            }
                        }
                        // The job is cleared whether it found anything or not, so the next tick
                        // without a target starts a fresh search.
                        requestedJob = null;
                        // Nothing found: it falls back, as while searching, and searches again next tick.
                        if (targetFood == null)
                        {
                            DoFalloffTactics();
                        }
                    }
                    else
                    {
                        // While the search is still running the creature falls back to hunting (or
                        // wandering) instead of standing still.
                        DoFalloffTactics();
                    }
                }
            }
            else
            {
                targetPosition = targetFood.transform.position;

                bool hasFood = false;
                // Entries can turn null when their food object is destroyed, so only a non-null
                // entry counts as food within reach.
                for (int i = 0; i < inTriggerFood.Count && !hasFood; i++)
                {
                    if (inTriggerFood[i] != null)
                    {
                        hasFood = true;
                    }
                }

                // Eating is not restarted while the eat ability still holds food.
                if (hasFood && eatAbility.currentFood == null)
                {
                    eatAbility.Act();
                }

            }

        }

        private void DoFalloffTactics()
        {
            // Hunting, or wandering for a creature that cannot hunt.
            falloffTacticsAbility.Act();
            targetPosition = falloffTacticsAbility.targetPosition;
            targetRotation = falloffTacticsAbility.targetRotation;
        }

        /// <summary>
        /// True while at least one live Food object is within the trigger, using the same scan as
        /// Act.
        /// </summary>
        public bool CheckTarget()
        {
            bool hasFood = false;
            for (int i = 0; i < inTriggerFood.Count && !hasFood; i++)
            {
                if (inTriggerFood[i] != null)
                {
                    hasFood = true;
                }
            }
            return hasFood;
        }

        public void CheckItem(GameObject item)
        {
            Food food = item.GetComponent<Food>();
            if (food != null)
            {
                inTriggerFood.Add(food);
            }
        }

        public void UncheckItem(GameObject item)
        {
            Food food = item.GetComponent<Food>();
            if (food != null)
            {
                inTriggerFood.Remove(food);
            }
        }


        /// <summary>
        /// Each stat is its own modifier key, so every call replaces that stat's earlier value
        /// instead of adding to it. For example, health 70 of 100 gives 30 and satiety 10 of 50
        /// gives 40, so with the base 1 the priority is 71.
        /// </summary>
        public override void CalculatePriority()
        {
            base.CalculatePriority();

            RecalculateBounds();
            SetStatPriorityModifier(healthAbility);
            SetStatPriorityModifier(satietyAbility);
        }

        public override void CalculateEstimation()
        {
            if (targetFood != null)
            {
                float distance = Vector3.Distance(animal.animalTransform.position, targetFood.transform.position);
                // For example, 12 units at a speed of 4 takes 3 seconds, and with an eatTime of 2
                // the estimate is 5 seconds.
                float time = distance / baseMoveAbility.moveSpeed;
                float eatTime = GetAbility<EatAbility>().eatTime;
                estimateExecutionTime = time + eatTime;
            }
            else
            {
                // Without a target the estimate is a random time between 10 and 15 seconds, using
                // the float overload.
                estimateExecutionTime = UnityEngine.Random.Range(10, 15f);
            }


        }

        private void SetStatPriorityModifier(StatAbility stat)
        {
            float priority = stat.maxValue - stat.Value;
            // During a boss fight each stat adds 10 more, so the two stats raise eating by 20 in
            // total.
            if (BossRaid.Instance != null && BossRaid.Instance.Status == BossRaid.RaidStatus.Fight) priority += 10;
            AddPriorityModifier(stat, priority);
        }
    }
}
