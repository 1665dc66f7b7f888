/*
 * Shared base for movement abilities. On each Act it fills moveDirection from the joystick for the
 * player or from pathfinding for bots, lets the subclass Move apply it, then drives the animators'
 * moveForward and rotate parameters. Speed factors from several sources are combined by
 * multiplication through AddMultiplier into speedMultiplier.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseMoveAbility : PassiveAbility
{
    [Header("Base Move")]
    public Vector3 moveDirection;       // move vector
    public float speedMultiplier { get; private set; }  // speed multiplier
    public float moveSpeed = 1;                         // base movement speed
    public float rotateSpeed = 90;                      // base rotation speed

    public AudioClip moveSound;         // move sound while moving

    Audio moveSoundAudio;

    float velocity;                     // current velocity

    Vector3 lastPosition;               // position on last frame
    protected PathFindAbility pathFindAbility; // for pathfind

    protected Dictionary<Object, float> multipliersDictionary;  // dictionary for multipliers for differents source

    Transform transform;

    #region Abilities
    public override void AbilityAwake()
    {
        type = RefreshType.Update;
        transform = base.transform;           // cache transform
        base.AbilityAwake();

        multipliersDictionary = new Dictionary<Object, float>();
        speedMultiplier = 1;

        if (!playerAbility)
        {
            // Only non-player abilities fetch PathFindAbility, and the subclasses' CastBotMovement
            // reads it on bots.
            pathFindAbility = this.GetAbility<PathFindAbility>();
        }
    }
    #endregion

    #region External Activities
    public void AddMultiplier(Object source, float multiplier)
    {
        if (multipliersDictionary.ContainsKey(source))
            multipliersDictionary[source] = multiplier;
        else
            multipliersDictionary.Add(source, multiplier);

        // Recomputes the product from all sources each time, so re-adding a source replaces its
        // old factor instead of compounding it; sources at 0.5 and 1.2 give 0.6.
        speedMultiplier = 1;
        foreach (var multi in multipliersDictionary)
            speedMultiplier *= multi.Value;
    }
    #endregion

    #region Internal Activities
    public override void Act()
    {
        base.Act();

        if (playerAbility)
        {
            CastPlayerJoystick();
        }
        else
        {
            CastBotMovement();
        }

        Move();

        UpdateAnimator();
    }

    protected virtual void UpdateAnimator()
    {
        // The first animator's current value is smoothed toward moveDirection.z and written to
        // every animator, keeping them in step.
        float f = Mathf.Lerp(animal.animators[0].GetFloat("moveForward"), moveDirection.z, Time.deltaTime * 12);
        for (int i = 0; i < animal.animators.Count; i++)
        {
            Animator anim = animal.animators[i];
            // A turn with |x| above 0.3 adds 0.3 to moveForward, even when forward input is zero.
            anim.SetFloat("moveForward", f + (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0));
            anim.SetFloat("rotate", moveDirection.x);
        }
    }

    protected abstract void CastPlayerJoystick();
    protected abstract void CastBotMovement();
    protected abstract void Move();
    #endregion
}
