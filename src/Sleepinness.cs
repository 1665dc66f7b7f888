/*
 * Wakefulness stat that either slows flight or forces sleep when it drops to 0.5 or below, and
 * restores flight speed once it rises again. In multiplayer both this stat and SleepAbility are
 * deactivated at start and the player's bar is hidden.
 */
using UnityEngine;

[Prefix("Бодрость")]
[RequiredAbility(typeof(SleepAbility))]
public class Sleepinness : StatAbility
{
    private SleepAbility sleepAbility;

    private FlyAbility flyAbility;

    [Range(0.05f, 1f)]
    public float moveSlowDown = 0.35f;

    private bool isSlower = false;

    private float flightSpeed = 1f;

    public override void AbilityStart()
    {
        if (GameManager.Instance.IsMultiplayer)
        {
            GetAbility<SleepAbility>().AddDeactivator(this);
            AddDeactivator(this);

            if (playerAbility)
            {
                statBar.gameObject.SetActive(false);
            }
        }

        base.AbilityStart();

        sleepAbility = GetAbility<SleepAbility>();

        flyAbility = GetAbility<FlyAbility>();

        if (flyAbility != null)
        {
            // The stored flightSpeed is refreshed at start and on each fly level update, so
            // restoring uses the current level's speed.
            flyAbility.flyUpdateLevelEvent += SetFlightSpeed;
            SetFlightSpeed();
        }
    }

    public override void Act()
    {
        base.Act();

        if (Value <= 0.5f)
        {
            if (flyAbility != null && flyAbility.active)
            {
                // isSlower keeps the slowdown from compounding each tick: speed 10 with 0.35
                // becomes 3.5 once, not 1.225 on the next tick.
                if (!isSlower)
                {
                    flyAbility.moveSpeed *= moveSlowDown;
                    isSlower = true;
                }
            }
            else
            {
                // Runs on every tick while the value is low; a sleep already under way runs on
                // until its regen raises it.
                sleepAbility.ForcedSleep();
            }
        }
        else if (isSlower && flyAbility != null && flyAbility.active)
        {
            // Restores the stored speed rather than dividing by moveSlowDown.
            flyAbility.moveSpeed = flightSpeed;
            isSlower = false;
        }
    }

    public void Regen(float regen)
    {
        Value += regen;
    }

    private void SetFlightSpeed()
    {
        flightSpeed = flyAbility.moveSpeed;
    }
}
