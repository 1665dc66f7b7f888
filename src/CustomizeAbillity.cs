/*
 * Base class for abilities that show one of totalObjects variants chosen by the index selected.
 * Subclasses set totalObjects and apply the choice in Set, and activation reapplies it.
 */
using System;
using UnityEngine;

public abstract class CustomizeAbillity : Ability {
	public int totalObjects;
	[Header("Customize")]
	public int selected = -1;

	public override void AbilityStart () {
		// A non-player ability with no preset choice gets a random index, e.g. totalObjects 4
		// gives 0 to 3.
		if (selected < 0 && !playerAbility) {
			selected = UnityEngine.Random.Range(0, totalObjects);
		}
		base.AbilityStart();
	}

    protected override void OnActivate() {
        base.OnActivate();
		SetCustom();
    }

	public void SetCustom(int set) {
		selected = set;
		SetCustom();
	}

	public void SetCustom() {
		if (!active) return;
		// An index past the end wraps to 0, not modulo, e.g. 5 of 3 becomes 0.
		if (selected >= totalObjects) selected = 0;
		else if (selected < 0) selected = UnityEngine.Random.Range(0, totalObjects);
		Set();
	}

	protected virtual void Set() {
	}
}
