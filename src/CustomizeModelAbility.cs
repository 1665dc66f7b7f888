/*
 * Shows the selected variant and hides the others. A skin is a group of animators: the GameObject
 * of its first animator is toggled, and the animal's animator list is replaced by the selected
 * group. When skins is empty, plain gameObjects are toggled instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Prefix("Смена модели", "Работает с GameObject или Animator")]
public class CustomizeModelAbility : CustomizeAbillity {
	private GrabAbility grabAbility;

	[Serializable]
	public class Skin {
		public List<Animator> animators;
	}
	public List<Skin> skins = new List<Skin>();
	public List<GameObject> gameObjects = new List<GameObject>();
	public override void AbilityAwake () {
		base.AbilityAwake();
		// Skins take precedence. If both lists are empty, totalObjects keeps its inspector value.
		if (skins.Count > 0) {
			totalObjects = skins.Count;
		} else if(gameObjects.Count > 0) {
			totalObjects = gameObjects.Count;
		}

		grabAbility = GetAbility<GrabAbility>();
	}

	protected override void Set () {
		if (skins.Count > 0) {
            for (int i = 0; i < skins.Count; i++) {
                skins[i].animators[0].gameObject.SetActive(i == selected);
            }
			// A new list is built so that later edits to animal.animators leave the skin's list
			// unchanged.
			animal.animators = new List<Animator>(skins[selected].animators);
		} else {
            for (int i = 0; i < gameObjects.Count; i++) {
                gameObjects[i].SetActive(i == selected);
            }
        }
	}
}
