/*
 * Chooses which sibling TacticsAbility drives the animal. Tactics are filtered by group flags,
 * their priorities are recalculated, and one is picked at random with odds weighted by priority. A
 * current tactic with time left is kept unless a second roll lets the pick replace it. The chosen
 * tactic's target pose is copied onto a helper transform that PathFindAbility follows. Every other
 * tactic is held deactivated with this ability as the key. Raid status changes and the AI player's
 * active state change the group, which rebuilds the available list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Animals.Abilities.AI;
using _Project.Code.Gameplay;

namespace Animals.Abilities.AI
{
    [TargetRefresh(
    refreshType = RefreshMask.Timer,
    refreshMin = 0.2f,
    refreshMax = 0.8f,
    preferredRefresh = PassiveAbility.RefreshType.Update)]
    public class StrategyAbility : PassiveAbility
    {
        public List<TacticsAbility> tacticslList;

        [ColorBackground(ColorBackground.ColorType.DebugOnly)]
        [SerializeField, EnumFlags]
        private TacticsGroup currentTacticsGroup;
        public TacticsGroup CurrentTacticsGroup
        {
            get { return currentTacticsGroup; }
            set
            {
                currentTacticsGroup = value;
                RecalculateAvailableTactics();
            }
        }

        /// <summary>
        /// A group of 0 makes every tactic available. Otherwise a tactic is available if it shares
        /// any flag with the current group, so a tactic flagged WalkingAround and BossRaid stays
        /// available under BossRaid alone.
        /// </summary>
        private void RecalculateAvailableTactics()
        {
            availableTacticsAbilities = tacticslList.FindAll(
                tactics => CurrentTacticsGroup == 0 ||
                (tactics.tacticsGroup & CurrentTacticsGroup) != 0);
        }

        [SerializeField]
        private TacticsAbility currenTactics;
        private List<TacticsAbility> availableTacticsAbilities;

        public float tacticsStuckCoefficient = 0.2f;

        /// <summary>
        /// Setting this keeps exactly one tactic free of this deactivator. Setting null deactivates
        /// them all.
        /// </summary>
        private TacticsAbility CurrentTactics
        {
            get { return currenTactics; }
            set
            {
                currenTactics = value;

                foreach (var tactics in tacticslList)
                {
                    if (tactics != currenTactics)
                    {
                        tactics.AddDeactivator(this);
                    }
                    else
                    {
                        tactics.RemoveDeactivator(this);
                    }
                }
            }
        }

        private Transform target;
        private float overallPriority;
        private PathFindAbility pathFind;

        public override void AbilityAwake()
        {
            base.AbilityAwake();

            target = new GameObject("AITarget").transform;
            target.Set(animal.animalTransform);
            // The list is rebuilt from the animal's abilities, replacing whatever was assigned in
            // the inspector. It must be filled before RecalculateAvailableTactics runs.
            tacticslList = GetAbilities<TacticsAbility>();
            pathFind = GetAbility<PathFindAbility>();
            pathFind.SetTarget(this, target);
            RecalculateAvailableTactics();
            // Single player has no raid (it removes itself there).
            if (BossRaid.Instance != null)
                BossRaid.Instance.StatusChanged += OnRaidStatusChanged;

            AIPlayer aiPlayer = animal as AIPlayer;
            if (aiPlayer != null)
            {
                IUser user = aiPlayer;
                user?.AddReplyRaidRequestCallback(RaidRequestReplyAction);
                aiPlayer.ActiveStateChanged += OnActiveStateChanged;
            }
        }

        private void RaidRequestReplyAction(IUser replier, bool reply)
        {
            if (reply)
            {
                // An accepted raid request reruns the status handler with the current raid, so an
                // animal that joins mid-raid switches groups at once.
                OnRaidStatusChanged(BossRaid.Instance);
            }
        }


        private void OnRaidStatusChanged(BossRaid bossRaid)
        {
            // Only raid participants react. Fight and Ended each set a group and reset to idle,
            // and any other status only resets the path.
            if (bossRaid.participantsList.Contains(animal as IUser))
            {
                if (bossRaid.Status == BossRaid.RaidStatus.Fight)
                {
                    CurrentTacticsGroup = TacticsGroup.BossRaid;
                    CurrentTactics = GetAbility<IdleTacticsAbility>();
                }

                if (bossRaid.Status == BossRaid.RaidStatus.Ended)
                {
                    CurrentTacticsGroup = TacticsGroup.WalkingAround;
                    CurrentTactics = GetAbility<IdleTacticsAbility>();
                }

                // The target is moved back onto the animal and the pathfinder is reset, so no path
                // toward the old tactic's target survives the switch.
                target.position = animal.animalTransform.position;
                pathFind.Reset();
                SetPathfindTarget();
                pathFind.TrySearchPath();
            }
        }

        private void OnActiveStateChanged(bool aiPlayerActive)
        {
            CurrentTacticsGroup = aiPlayerActive ? TacticsGroup.Easy : TacticsGroup.Manual;
        }

        public override void Act()
        {
            base.Act();

            // The pathfinding target follows the current tactic before a new one may be chosen in
            // this same tick.
            if (CurrentTactics != null)
            {
                SetPathfindTarget();
            }

            RecalculatePriorities();

            TryChangeTactics();
        }

        private void RecalculatePriorities()
        {
            availableTacticsAbilities.ForEach(tactics =>
            {
                tactics.CalculatePriority();
            });
        }

        private void SetPathfindTarget()
        {
            // A tactic without a target position or rotation holds the animal's current pose, so
            // it stands still.
            target.position = CurrentTactics.targetPosition ?? animal.animalTransform.position;
            target.rotation = CurrentTactics.targetRotation ?? animal.animalTransform.rotation;
        }

        private void TryChangeTactics()
        {
            availableTacticsAbilities.ForEach(tactics =>
            {
                tactics.CalculatePriority();
            });

            // Tactics with a priority of zero or less can never be picked. If all are excluded,
            // the sum is 0 and the loop does not run.
            var positiveTactics = availableTacticsAbilities.Where(tactics => tactics.priority > 0);

            overallPriority = positiveTactics.Sum(tactics => tactics.priority);
            float randomPriority = UnityEngine.Random.Range(0, overallPriority);

            float prevPriority = 0;
            float checkCoefficient = UnityEngine.Random.value;

            // This is a weighted roll. For example, with priorities A 2, B 3 and C 5 (sum 10) and
            // a roll of 6, A covers up to 2 and B up to 5, so C is picked.
            foreach (var tactics in positiveTactics)
            {
                if (tactics.priority + prevPriority >= randomPriority)
                {
                    if (CurrentTactics == null || CurrentTactics.estimateExecutionTime <= 0)
                    {
                        CurrentTactics = tactics;
                        break;
                    }
                    else
                    {
                        // A current tactic with time left is kept unless checkCoefficient falls
                        // below the picked tactic's share of the two priorities times
                        // tacticsStuckCoefficient. With both at 5 and the default 0.2, the chance
                        // to switch is 0.5 × 0.2 = 0.1.
                        float additionalPriority = tactics.priority / (tactics.priority + CurrentTactics.priority);
                        additionalPriority *= tacticsStuckCoefficient;

                        if (checkCoefficient < additionalPriority)
                        {
                            CurrentTactics = tactics;
                            break;
                        }
                    }
                    // Only the tactic the roll landed on gets the chance.
                    break;
                }
                prevPriority += tactics.priority;
            }
        }
    }
}
