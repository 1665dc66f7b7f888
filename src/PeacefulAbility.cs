/*
 * Drives a peaceful bot's movement through PathFindAbility. On each timed Act, the bot either
 * clears its path target and stands, or moves its own target transform to a point from BotManager
 * and paths there. In the per-frame update, once health is below max the bot marks itself scared
 * and flees to a new point. While scared, it waits until the current target is reached before
 * choosing again. All target transforms sit under one static container created on first use.
 */
using System;
using UnityEngine;

[Prefix("Мирный", "Peaceful. Если нет агрессивной абилки, то пытается убежать")]
[RequiredAbility(typeof(PathFindAbility))]
[TargetRefresh(refreshType = RefreshMask.Timer, refreshMin = 0.2f, refreshMax = 5, refreshTime = 2)]
public class PeacefulAbility : PassiveAbility, IUpdatable {
	private static Transform botTargetContainer;
	private PathFindAbility pathFinder;
	private Health health;
	private bool scared;
	private Transform target;
	public float standPossibility = 0.5f;
	public override void AbilityStart () {
		if (botTargetContainer == null) {
			botTargetContainer = new GameObject("PeacefuBotTargetContainer").transform;
		}
		target = new GameObject(animal.name + " target").transform;
		target.SetParent(botTargetContainer);
		base.AbilityStart();
		pathFinder = GetAbility<PathFindAbility>();
		health = GetAbility<Health>();
	}

	public override void Act () {
		base.Act();
		// The bot stands only at full health, with probability 1 - standPossibility. With 0.5,
		// about half of full-health Acts stop it; a hurt bot always moves.
		if (UnityEngine.Random.value > standPossibility && health.Value == health.maxValue) {
			pathFinder.SetTarget(this, null);
		} else {
			target.position = BotManager.Instance.GetTargetPoint(animal as Bot);
			pathFinder.SetTarget(this, target);
		}
	}

    protected override void OnEnable() {
        base.OnEnable();
        this.EnableUpdates();
    }

    // The base drops every update registration on activation, this ability's own one included.
    protected override void OnActivate() {
        base.OnActivate();
        this.EnableUpdates();
    }

    protected override void OnDisable() {
        base.OnDisable();
        this.DisableUpdates();
    }

    void IUpdatable.OnUpdate() {
		// scared is never cleared in this class, so after the first hurt the bot picks a new point
		// each time it arrives, while health stays below max.
		if (scared && !pathFinder.TargetReached) return;
		if (health.Value < health.maxValue) {
			scared = true;
			target.position = BotManager.Instance.GetTargetPoint(animal as Bot);
			pathFinder.SetTarget(this, target);
		}
	}
}
