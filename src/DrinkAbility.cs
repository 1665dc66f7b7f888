/*
 * Lets an animal drink: each Act adds 20 to its WaterStat. The ability becomes active only when
 * three things hold: a Water-layer object is registered as an activator through the player
 * trigger's item callbacks, there are no deactivators, and the latest downward raycast hit
 * raycastLayerMask. Each active-ability update recasts the ray and then calls UpdateState, which
 * reevaluates CheckState.
 */
using UnityEngine;

[Prefix("Способность пить", "воду")]
[RequiredAbility(typeof(WaterStat))]
public class DrinkAbility : ActiveAbility, IItemChecker {
    public PlayerTriggerCollider trigger;
    private WaterStat stat;
    private LayerMask waterLayer;
    [Header("Пивот абилки должен находится в позиции, откуда будет Raycast")]
    public LayerMask raycastLayerMask;
    public float raycastDistance = 1f;
    private bool raycasted;

    public override void AbilityAwake() {
        disableAbilityItself = false;
        base.AbilityAwake();
    }

    public override void AbilityStart () {
        base.AbilityStart();
        trigger.itemCheckers.Add(this);
        waterLayer = LayerMask.NameToLayer("Water");
        stat = GetAbility<WaterStat>();
    }

    public override void Act()
    {
        base.Act();
        stat.Value += 20f;
    }

    protected override void OnActiveAbilityUpdate() {
        base.OnActiveAbilityUpdate();
        Ray ray = new Ray(transform.position, Vector3.down);
        // With QueryTriggerInteraction.Collide, trigger colliders also count as hits.
        raycasted = Physics.Raycast(ray, out RaycastHit hit, raycastDistance, raycastLayerMask, QueryTriggerInteraction.Collide);
        UpdateState();
    }

    protected override void CheckState() {
        // For example, standing in a water trigger while the ray misses within raycastDistance
        // keeps the ability inactive.
        active = deactivators.Count == 0 && activators.Count > 0 && raycasted;
    }

    public void CheckItem(GameObject item) {
        // Items on any other layer are ignored by both callbacks.
        if (item.layer == waterLayer) {
            AddActivator(item);
        }
    }

    public void UncheckItem(GameObject item) {
        if (item.layer == waterLayer) {
            RemoveActivator(item);
        }
    }
}
