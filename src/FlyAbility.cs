/*
 * Flies the animal. Move eases forward speed toward moveDirection.z, climbs or descends with y,
 * yaws with x, and tilts pitch and roll by rotateAngles before moving through the
 * CharacterController or Rigidbody. While active it turns off gravity, deactivates the listed
 * abilities, sets the animators' moveType to 1 and registers with the trigger so CheckItem and
 * UncheckItem track ground objects and water. For the player it shows the land button while
 * touching ground; with fallOnWater, touching water hands control through ChangeMoveTypeAbility to
 * the swim, walk or wall move found at start. UpdateLevel reads speed and turn rate from the
 * passive flight abilities.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[UsesAnimation(tag = "flyMove")]
[Prefix("Полет", null, PrefixAttribute.PrefixType.Show)]
public class FlyAbility : BaseMoveAbility, IItemChecker
{
    public System.Action flyUpdateLevelEvent;

    [Header("Fly")]
    public float rotateAngles = 30;                   // rotate angles for move

    [Header("Возможность залетать в воду с переключением на плавание/передвижение")]
    public bool fallOnWater;

    [Header("Минимальное передвижение вперед (0 если может зависать в воздухе)")]
    [Range(0, 1)]
    public float minFlySpeed;
    
    public float waterGap = 0.5f;                     // убирает подвисающих под водой (или костей в земле) бегунов

    public PlayerTriggerCollider trigger;

    public GameObject flyButton;                      // button for fly (only for player)
    public GameObject landButton;                     // button for land (only for player)
    public GameObject controls;

    public List<Ability> abilitiesToDeactivate;       // Abilities to deactivate when is flying

    FlightSpeedAbility passiveFlySpeedAbility;          // pasive ability: flySpeedPassive
    FlightVectorAbility passiveManeuverAbility;         // pasive ability: maneuverPassive

    int groundLayer;                                  // ground layer
    [SerializeField]
    List<GameObject> grounds;                         // grounds on the bot
    float currentFlySpeed;                            // current flying speed

    BaseMoveAbility onEnterWaterMove = null;
    ChangeMoveTypeAbility changeMoveType;

    int waterLayer;

    #region Abilities
    public override void AbilityAwake()
    {
        base.AbilityAwake();

        grounds = new List<GameObject>();

        // Both passives are optional; when present they are subscribed for level updates, and
        // UpdateLevel copies their values into moveSpeed and rotateSpeed.
        passiveFlySpeedAbility = this.GetAbility<FlightSpeedAbility>();
        passiveManeuverAbility = this.GetAbility<FlightVectorAbility>();
        if (passiveFlySpeedAbility)
            SubscribeForLevelUpdate(passiveFlySpeedAbility);
        if (passiveManeuverAbility)
            SubscribeForLevelUpdate(passiveManeuverAbility);
    }

    public override void AbilityStart()
    {
        // Drops listed abilities the animal does not own, so activation and deactivation only add
        // and remove deactivators on its own abilities.
        abilitiesToDeactivate.RemoveAll(a => !animal.abilities.Contains(a));

        changeMoveType = this.GetAbility<ChangeMoveTypeAbility>();

        base.AbilityStart();

        GetOnEnterWaterMove();

        groundLayer = LayerMask.NameToLayer("Ground");
        waterLayer = LayerMask.NameToLayer("Water");

        PathFindAbility pf = this.GetAbility<PathFindAbility>();
        if (pf != null)
        {
            pf.SetTagAvailability("water", true);
        }
    }

    /// <summary>
    /// Picks the move used on water by priority: SwimAbility, then MoveAbility, then
    /// WallMoveAbility. If none exists it stays null, which also keeps water clamping on in Move.
    /// </summary>
    void GetOnEnterWaterMove()
    {
        SwimAbility swim = this.GetAbility<SwimAbility>();
        if (swim != null)
        {
            onEnterWaterMove = swim;
            return;
        }
        MoveAbility move = this.GetAbility<MoveAbility>();
        if (move != null)
        {
            onEnterWaterMove = move;
            return;
        }
        WallMoveAbility wallMove = this.GetAbility<WallMoveAbility>();
        if (wallMove != null)
        {
            onEnterWaterMove = wallMove;
            return;
        }
    }
    #endregion

    #region Internal Activities
    protected override void OnActivate()
    {
        base.OnActivate();

        if (trigger != null)
        {
            trigger.itemCheckers.Add(this);
        }
        animal.useGravity = false;
        for (int i = 0; i < abilitiesToDeactivate.Count; i++)
            abilitiesToDeactivate[i].AddDeactivator(this);
        for (int i = 0; i < animal.animators.Count; i++)
            animal.animators[i].SetInteger("moveType", 1);

        // With a zero vector, this lifts the animal to waterGap above any water surface beneath it
        // at takeoff.
        animal.animalTransform.position += CheckWaterCollision(Vector3.zero);

        CheckLandButtons();
    }

    protected override void Move()
    {
        // A non-zero minFlySpeed keeps forward input from falling below it; at 0 no clamp is
        // applied, so hovering and negative input pass through.
        if (minFlySpeed != 0)
        {
            moveDirection.z = Mathf.Clamp(moveDirection.z, minFlySpeed, float.PositiveInfinity);
        }

        // The lerp factor of refreshTime*4 makes speed change gradually; at refreshTime 0.02 each
        // step covers 8% of the gap.
        currentFlySpeed = Mathf.Lerp(currentFlySpeed, moveDirection.z, refreshTime * 4);
        Vector3 forward;

        Vector3 fwFlat = animal.animalTransform.forward.XZ();
        forward = fwFlat.normalized * currentFlySpeed * moveSpeed;

        Vector3 up = Vector3.up * moveDirection.y * moveSpeed;

        // Water blocks descent unless the animal may fall onto water and has a move to switch to.
        if (onEnterWaterMove == null || !fallOnWater)
        {
            up = CheckWaterCollision(up);
        }

        Vector3 translate = (forward + up) * speedMultiplier;

        animal.animalTransform.eulerAngles += Vector3.up * moveDirection.x * rotateSpeed * refreshTime;
        Vector3 euler = animal.animalTransform.eulerAngles;
        // Euler angles come back in 0..360. Mapping values above 180 to negative keeps the lerp
        // toward the small tilt target from swinging the long way, so 350 becomes -10.
        if (euler.x > 180)
        {
            euler.x -= 360;
        }
        if (euler.z > 180)
        {
            euler.z -= 360;
        }

        // The target keeps only yaw, then pitches by -y*rotateAngles and rolls by -x*rotateAngles;
        // a full climb with rotateAngles 30 pitches toward -30 degrees.
        Vector3 newLocalEuler = Vector3.Lerp(euler, animal.animalTransform.eulerAngles.Y() - (Vector3.right * moveDirection.y * rotateAngles) - (Vector3.forward * moveDirection.x * rotateAngles), refreshTime * 4);
        animal.animalTransform.eulerAngles = newLocalEuler;

        if (animal.cc != null)
            animal.cc.Move(translate * refreshTime);
        else
            animal.rb.MovePosition(animal.animalTransform.position + translate * refreshTime);
    }

    Vector3 CheckWaterCollision(Vector3 up)
    {
        Ray ray = new Ray(animal.animalTransform.position + Vector3.up * 2, Vector3.down);

        // Starts 2 units above the animal and reaches 4 units plus one step's travel, collecting
        // trigger hits so water volumes are included.
        RaycastHit[] hits = Physics.RaycastAll(ray, (moveSpeed * speedMultiplier + 1) * refreshTime + 4, ~Physics.IgnoreRaycastLayer, QueryTriggerInteraction.Collide);

        var waterHit = hits.Where(o => o.collider.gameObject.layer == waterLayer);

        foreach (RaycastHit water in waterHit)
        {
            // Each water hit raises the lower bound. With water at y 10, the animal at y 10.2 and
            // waterGap 0.5, up.y is held at 0.3 or more.
            up.y = Mathf.Clamp(up.y, water.point.y - animal.animalTransform.position.y + waterGap, float.PositiveInfinity);
        }

        return up;
    }

    protected override void UpdateAnimator()
    {
        for (int i = 0; i < animal.animators.Count; i++)
        {
            Animator anim = animal.animators[i];
            // Subtracts the turn bonus added earlier before smoothing, so the 0.3 does not pile
            // up; the target is scaled by speedMultiplier.
            float f = Mathf.Lerp(anim.GetFloat("moveForward") - (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0), moveDirection.z * speedMultiplier, Time.deltaTime * 12);
            anim.SetFloat("moveForward", f + (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0));
            anim.SetFloat("rotate", moveDirection.x);
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        if (trigger != null)
        {
            trigger.itemCheckers.Remove(this);
        }
        // The next flight starts again from zero forward speed.
        currentFlySpeed = 0;
        foreach (Ability ability in abilitiesToDeactivate)
            ability.RemoveDeactivator(this);    // enable all abilities

        CheckLandButtons();
    }

    protected override void UpdateState()
    {
        base.UpdateState();

        CheckLandButtons();
    }

    void CheckLandButtons()
    {
        if (playerAbility)
        {
            if (controls)
            {
                controls.SetActive(active);
            }
            // While flying, the fly button is hidden; land appears only while at least one ground
            // object is in the trigger.
            if (active)
            {
                if (grounds.Count > 0)
                {
                    landButton.SetActive(true);
                    flyButton.SetActive(false);
                }
                else
                {
                    landButton.SetActive(false);
                    flyButton.SetActive(false);
                }
            }
            else
            {
                if (deactivators.Find(o => o == this || changeMoveType == null || o != changeMoveType) != null)
                {
                    flyButton.SetActive(false);
                    landButton.SetActive(false);
                }
                else
                {
                    flyButton.SetActive(true);
                    landButton.SetActive(false);
                }
            }
        }
    }

    public void CheckItem(GameObject item)
    {
        if (item.layer == groundLayer)
        {
            grounds.Add(item);
            CheckLandButtons();
        }
        else if (item.layer == waterLayer && fallOnWater)
        {
            // Water triggers a switch only when fallOnWater is set; UncheckItem takes no action
            // for water.
            changeMoveType.ChangeMoveType(onEnterWaterMove);
        }
    }

    public void UncheckItem(GameObject item)
    {
        if (item.layer == groundLayer)
        {
            grounds.Remove(item);
            CheckLandButtons();
        }
    }

    #endregion

    #region Casts movement
    protected override void CastPlayerJoystick()
    {
        Vector3 dir = Player.Instance.Joystick;
        moveDirection = new Vector3(dir.x, dir.y, dir.z);
    }

    protected override void CastBotMovement()
    {
        if (pathFindAbility.active)
        {
            Vector3 dir = pathFindAbility.moveDirection;
            moveDirection = dir;
        }
        // Casts the animal to Bot. When the target is reached and the bot must face it, it turns
        // toward it on the horizontal plane at a rate scaled by rotateSpeed/90.
        if (((Bot)animal).mustLookOnTarget && pathFindAbility.TargetReached)
        {
            Quaternion lookRotation = Quaternion.LookRotation((pathFindAbility.target.position - transform.position).XZ(), Vector3.up);
            animal.animalTransform.rotation = Quaternion.Lerp(animal.animalTransform.rotation, lookRotation, refreshTime * rotateSpeed / 90);
        }
    }
    #endregion

    #region Activities

    public override void UpdateLevel()
    {
        base.UpdateLevel();

        if (passiveManeuverAbility != null)
        {
            rotateSpeed = passiveManeuverAbility.currentVector;
        }
        if (passiveFlySpeedAbility != null)
        {
            moveSpeed = passiveFlySpeedAbility.currentSpeed;
        }
        // Listeners run after speed and turn rate have been refreshed.
        if (flyUpdateLevelEvent != null)
        {
            flyUpdateLevelEvent();
        }
    }
    #endregion
}
