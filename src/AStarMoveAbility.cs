/*
 * Moves a non-player animal along the direction its PathFindAbility supplies, turning with x and
 * advancing with z while writing the transform directly, with gravity and the character controller
 * off. With a ChangeMoveTypeAbility present, it takes that ability's current move as
 * mainMoveAbility and swaps between the two. An AIPlayer swaps on its ActiveStateChanged event,
 * and any other animal swaps each frame by its distance to the player. On deactivation it drops
 * the animal onto the Ground layer.
 */
using System.Collections;
using UnityEngine;

public class AStarMoveAbility : BaseMoveAbility
{
    public BaseMoveAbility mainMoveAbility; //If A* is not available, it uses this movement

    ChangeMoveTypeAbility changeMoveTypeAbility;

    Transform playerTransform;
    float disableDistanceSqr;

    #region Abilities
    public override void AbilityStart()
    {
        // Squared so the per-frame check can compare with sqrMagnitude; a far clip of 1000 gives
        // 1,000,000.
        disableDistanceSqr = Camera.main.farClipPlane * Camera.main.farClipPlane;
        changeMoveTypeAbility = this.GetAbility<ChangeMoveTypeAbility>();
        if (changeMoveTypeAbility != null)
        {
            // Replaces any inspector value, so the fallback is whatever move is current at start.
            mainMoveAbility = changeMoveTypeAbility.currentMove;
        }

        // With a ChangeMoveTypeAbility, AI players switch mode by their active state and other
        // animals by distance to the player.
        AIPlayer aiPlayer = animal as AIPlayer;
        if (aiPlayer != null && changeMoveTypeAbility != null)
        {
            aiPlayer.ActiveStateChanged += OnActiveStateChanged;
        }
        else if (changeMoveTypeAbility != null)
        {
            playerTransform = Player.Instance.animalTransform;

            StartCoroutine(CheckAvailability());
        }

        base.AbilityStart();
    }

    IEnumerator CheckAvailability()
    {
        while (true)
        {
            // Within the far clip distance the main move is used, and beyond it this one. An
            // animal 1200 units away with a far clip of 1000 gives 1,440,000, so this ability is
            // chosen.
            changeMoveTypeAbility.ChangeMoveType((playerTransform.localPosition - animal.animalTransform.localPosition).sqrMagnitude < disableDistanceSqr ? mainMoveAbility : this);

            yield return 0;
        }
    }

    void OnActiveStateChanged(bool aiPlayerActive)
    {
        changeMoveTypeAbility.ChangeMoveType(!aiPlayerActive ? this : mainMoveAbility);
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        animal.useGravity = false;
        if (animal.cc != null)
            animal.cc.enabled = false;
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        // The ray starts 200 units up and runs 500, so ground up to 300 units below is found; with
        // no hit the position stays where it is.
        Ray ray = new Ray(animal.animalTransform.position + 200 * Vector3.up, Vector3.down);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 500, 1 << LayerMask.NameToLayer("Ground"), QueryTriggerInteraction.Ignore))
        {
            animal.animalTransform.position = hit.point;
        }

        if (animal.cc != null)
            animal.cc.enabled = true;
    }
    #endregion

    #region Casts movement
    protected override void CastBotMovement()
    {
        if (pathFindAbility.active)
        {
            Vector3 dir = pathFindAbility.moveDirection;
            moveDirection = dir.XZ();
        }
        if (pathFindAbility.TargetReached && pathFindAbility.target != null)
        {
            // Turns toward a reached target on the horizontal plane; the 0.1 threshold skips a
            // near-zero look direction.
            Vector3 dir = (pathFindAbility.target.position - transform.position).XZ();
            if (dir.sqrMagnitude > 0.1f)
            {
                Quaternion lookRotation = Quaternion.LookRotation(dir, Vector3.up);
                animal.animalTransform.rotation = Quaternion.Lerp(animal.animalTransform.rotation, lookRotation, refreshTime * rotateSpeed / 90);
            }
        }
    }

    protected override void CastPlayerJoystick()
    {
        throw new System.NotImplementedException("A* movement should be only on AIPlayer or Bot");
    }
    #endregion

    #region Activities
    protected override void Move()
    {
        // moveDirection.z drives speed along the flattened forward vector and moveDirection.x
        // drives yaw, so the animal turns and advances rather than strafing.
        Vector3 translate = animal.animalTransform.forward.XZ().normalized * moveDirection.z * moveSpeed * speedMultiplier;
        animal.animalTransform.position += translate * refreshTime;
        animal.animalTransform.eulerAngles += Vector3.up * moveDirection.x * rotateSpeed * refreshTime;
    }
    #endregion
}
