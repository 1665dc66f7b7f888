/*
 * Applies the selected skin's material array to every mesh and skinned mesh renderer under
 * RootForFind, or under the animal when RootForFind is unset. The number of skins is the variant
 * count.
 */
using System;
using System.Linq;
using UnityEngine;

[Prefix("Замена скина")]
public class CustomizeMaterialAbility : CustomizeAbillity {
	public Skin[] skins;
	[HideInInspector]
	public Renderer[] renderers;
	public Transform RootForFind;
	[Serializable]
	public class Skin {
		public Material[] materials;
	}
	public override void AbilityAwake () {
		base.AbilityAwake();
		if (RootForFind) {
			// Passing true includes renderers on inactive children.
			renderers = RootForFind.GetComponentsInChildren<Renderer>(true)
				.Where(o => o as SkinnedMeshRenderer || o as MeshRenderer).ToArray();
		}
		else {
			renderers = animal.GetComponentsInChildren<Renderer>(true)
				.Where(o => o as SkinnedMeshRenderer || o as MeshRenderer).ToArray();
		}
		totalObjects = skins.Length;
	}

	protected override void Set() {
		// If Set runs before renderers were collected, it collects them first.
		if (renderers == null) AbilityAwake();
		foreach (var renderer in renderers) {
			if (renderer) {
				renderer.sharedMaterials = skins[selected].materials;
			}
		}
	}
}
