/*
 * AI tactic that heads for the raid position, with a priority of twice the user's level. It
 * assumes the animal implements IUser.
 */
using UnityEngine;
using Animals.Abilities.AI;
using _Project.Code.Gameplay;

namespace Animals.Abilities.AI
{
    public class RunToRaidPointTacticsAbility : TacticsAbility
    {
        public override void CalculatePriority()
        {
            var user = animal as IUser;
            // Keyed by this, so each call replaces the earlier value with the current level times
            // 2.
            AddPriorityModifier(this, user.GetUserInfo().level.Value * 2);

            base.CalculatePriority();
        }

        public override void Act()
        {
            base.Act();

            targetPosition = BossRaid.Instance.transform.position;
        }
    }
}
