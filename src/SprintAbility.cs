/*
 * Sprint that multiplies every move ability's speed while it is on, draining Endurance at
 * enduranceDecrease per second. It starts off through its own deactivator; Enable lifts that
 * deactivator and applies the level's multiplier, Disable adds it back and resets the multiplier
 * to 1. For the player, Update disables both button and sprint while endurance is at 5 or below.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[TargetRefresh(refreshType = RefreshMask.Update)]
[Prefix("Спринт", "Sprint")]
[RequiredAbility(typeof(Endurance))]
public class SprintAbility : PassiveAbility
{
    public Button button;

    public float[] perLevelSpeedMultipliers;

    [Header("Sprint")]
    public float enduranceDecrease = 5f;

    private List<BaseMoveAbility> moveAbilities;

    private Endurance endurance;

    private float startTime;

    public override void AbilityStart()
    {
        base.AbilityStart();

        moveAbilities = this.GetAbilities<BaseMoveAbility>();

        endurance = this.GetAbility<Endurance>();

        AddDeactivator(this);
    }

    void Update()
    {
        if (playerAbility && initialized)
        {
            if (endurance.Value <= 5)
            {
                button.interactable = false;

                Disable();
            }
            else
            {
                button.interactable = true;
            }
        }
    }

    public void Enable()
    {
        if (!active && endurance.Value > 0f)
        {
            RemoveDeactivator(this);
            foreach (var moveAbility in moveAbilities)
            {
                // The multiplier is keyed by this ability, so Disable replaces it with 1;
                // perLevelSpeedMultipliers needs an entry for every level.
                moveAbility.AddMultiplier(this, perLevelSpeedMultipliers[level]);
            }
        }
    }

    public void Disable()
    {
        if (active)
        {
            AddDeactivator(this);

            foreach (var moveAbility in moveAbilities)
            {
                moveAbility.AddMultiplier(this, 1f);
            }
        }
    }

    protected override void UpdateState()
    {
        base.UpdateState();

        if (button != null)
        {
            // The button stays visible while sprint is merely switched off by itself, and hides
            // only when another source deactivates it.
            button.gameObject.SetActive(!deactivators.Exists(o => o != this));
        }
    }

    public override void Act()
    {
        base.Act();

        if (active)
        {
            endurance.Value -= enduranceDecrease * refreshTime;
        }
        // Sprint stops as soon as endurance runs out, even outside the player's Update check.
        if (endurance.Value <= 0)
        {
            Disable();
        }
    }
}
