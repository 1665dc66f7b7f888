/*
 * Base class for AI tactics that StrategyAbility chooses among. It holds a target pose that may be
 * absent, view bounds re-centred on the animal each Act, and a time estimate. Priority is the sum
 * of modifiers keyed by their source object. Subclasses add modifiers in CalculatePriority, which
 * first updates the estimate.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Animals.Abilities.AI
{
    public abstract class TacticsAbility : PassiveAbility
    {
        public float priority { get; private set; }
        public Vector3? targetPosition;
        public Quaternion? targetRotation;
        [EnumFlags]
        public TacticsGroup tacticsGroup;
        public Bounds viewBounds;
        public float estimateExecutionTime;
        public float stuckCoefficient = 2;
        /// <summary>
        /// Object here is UnityEngine.Object. Each source keeps one value, and setting it again
        /// replaces the old one.
        /// </summary>
        protected readonly Dictionary<Object, float> priorityModifiersDictionary = new Dictionary<Object, float>();

        public void AddPriorityModifier(Object source, float modifier)
        {
            // A null source is ignored. Unity's == null also treats a destroyed object as null, so
            // such a source is ignored too.
            if (source == null)
            {
                return;
            }

            if (priorityModifiersDictionary.ContainsKey(source))
            {
                priorityModifiersDictionary[source] = modifier;
            }
            else
            {
                priorityModifiersDictionary.Add(source, modifier);
            }

            // The sum is rebuilt from every stored value. For example, with this at 1 and health
            // at 30 the priority is 31, and setting health to 10 lowers it to 11.
            priority = 0;
            foreach (var sourceKeyValuePair in priorityModifiersDictionary)
            {
                priority += sourceKeyValuePair.Value;
            }
        }

        public virtual void CalculatePriority()
        {
            CalculateEstimation();
        }

        public virtual void CalculateEstimation()
        {

        }

        public override void Act()
        {
            base.Act();
            RecalculateBounds();
        }

        protected virtual void RecalculateBounds()
        {
            // Only the centre moves. The size stays as configured.
            viewBounds.center = animal.animalTransform.position;
        }
    }
}
