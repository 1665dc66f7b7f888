/*
 * Adds a refresh loop to the base ability. On activation, type picks per-frame updates, fixed
 * updates or a coroutine that ticks every refreshTime. Deactivation and destruction stop all of
 * these. Each tick first uses up any remaining delay and only then calls Act.
 */
using System.Collections;
using UnityEngine;

public abstract class PassiveAbility : Ability, IUpdatable, IFixedUpdatable
{
    // ReSharper disable UnusedMember.Global
    // ReSharper disable InconsistentNaming

    public enum RefreshType : int
    {
        /// <summary>
        /// The values are bit flags, but the switch compares exact values, so a combined value
        /// starts no loop.
        /// </summary>
        None = 1 << 0,
        Update = 1 << 1,
        FixedUpdate = 1 << 2,
    
        TimedDelay = 1 << 3,
    
        OnActivate = 1 << 4,
        OnDeactivate = 1 << 5
    }
    // ReSharper restore InconsistentNaming
    // ReSharper restore UnusedMember.Global

    [HideInInspector]
    public RefreshType type;

    [Header("Passive")]
    public float refreshTime;

    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    public float delay;

    private Coroutine mainCoroutine;

    protected override void OnActivate()
    {
        base.OnActivate();
    
        // Any earlier loop is stopped first, so activating again never runs two loops at once.
        StopMainCoroutine();
    
        switch (type)
        {
            case RefreshType.Update:
            {
                UpdatableExtensions.EnableUpdates(this);
                break;
            }
            case RefreshType.FixedUpdate:
            {
                UpdatableExtensions.EnableFixedUpdates(this);
                break;
            }
            case RefreshType.TimedDelay:
            {
                mainCoroutine = StartCoroutine(TimedCoroutine());
                break;
            }
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
    
        StopMainCoroutine();
    }

    protected virtual void OnDestroy()
    {
        // A part destroyed with its scene leaves no update behind, even one that a neighbour's
        // teardown switched on again.
        StopMainCoroutine();
    }

    private void StopMainCoroutine()
    {
        if (mainCoroutine != null) 
        {
            StopCoroutine(mainCoroutine);
            mainCoroutine = null;
        }
    
        // Both update kinds are unregistered whatever type is set.
        UpdatableExtensions.DisableUpdates(this);
        UpdatableExtensions.DisableFixedUpdates(this);
    }

    void IUpdatable.OnUpdate()
    {
        // Overwritten with the frame time, so in the update modes the inspector value does not set
        // the interval. With a delay of 0.05 and a frame time of 0.02, delay goes to 0.03, 0.01
        // and then -0.01, and Act first runs on the fourth tick.
        refreshTime = Time.deltaTime;
        if (delay > 0)
        {
            delay -= refreshTime;
        }
        else
        {
            Act();
        }
    }

    void IFixedUpdatable.OnFixedUpdate()
    {
        refreshTime = Time.fixedDeltaTime;
        if (delay > 0)
        {
            delay -= refreshTime;
        }
        else
        {
            Act();
        }
    }

    private IEnumerator TimedCoroutine() 
    {
        while (active)
        {
            // Waits before each Act, so the first call comes refreshTime after activation.
            yield return new WaitForSeconds(refreshTime);
            
            if (delay != 0)
            {
                yield return Delay();
            }

            Act();
        }
    }

    private IEnumerator Delay()
    {
        // A positive delay is waited out in one go and then subtracted; a negative one is reset to
        // 0.
        if (delay > 0)
        {
            float tempDelay = delay;
            yield return new WaitForSeconds(tempDelay);
            delay -= tempDelay;
        }
        else if (delay < 0)
        {
            delay = 0;
        }
    }
}
