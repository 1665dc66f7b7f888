/*
 * AI tactic that stands in place facing a random horizontal direction, with a time estimate drawn
 * once at start between the configured minimum and maximum.
 */
using Animals.Abilities.AI;
using UnityEngine;

namespace Animals.Abilities.AI
{
    public class IdleTacticsAbility : TacticsAbility
    {
        [SerializeField]
        private float minExecutionTime = 5;
        [SerializeField]
        private float maxExecutionTime = 15;

        public override void AbilityStart()
        {
            base.AbilityStart();
            AddPriorityModifier(this, 1);
            estimateExecutionTime = Random.Range(minExecutionTime, maxExecutionTime);
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            targetPosition = animal.animalTransform.position;
            targetRotation = QuaternionExtensions.RandomYRotation();
        }
    }
}
