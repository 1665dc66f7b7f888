using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The model shown on a shop item: only its customize abilities (skins, ages) run, and the item's
/// camera renders it into texture for the item's image.
/// </summary>
public class Mannequin : Animal
{
	public CustomizeAbillity mainCustomize;
	public Texture texture;

	private const int textureSize = 256;

	/// <summary>
	/// Makes the item's model (its mannequinTarget, or the item itself) a mannequin, or returns the
	/// one it already has.
	/// </summary>
	public static Mannequin CreateMannequin(ShopItem item)
	{
		var model = item.mannequinTarget != null ? item.mannequinTarget : item.transform;
		var mannequin = item.GetComponentInChildren<Mannequin>(true);
		if (mannequin == null)
		{
			mannequin = model.GetComponentInChildren<Mannequin>(true);
		}
		if (mannequin == null)
		{
			mannequin = model.gameObject.AddComponent<Mannequin>();
		}

		item.mannequin = mannequin;
		mannequin.Initialize(item);
		return mannequin;
	}

	private void Initialize(ShopItem item)
	{
		// The shops set skins right after creating it, so the abilities start now rather than next
		// frame.
		if (animalTransform == null)
		{
			animalTransform = transform;
		}
		if (animators == null || animators.Count == 0)
		{
			animators = new List<Animator>(GetComponentsInChildren<Animator>(true));
		}
		StartAbilities();

		if (mainCustomize == null)
		{
			mainCustomize = GetAbility<CustomizeAbillity>();
		}

		if (texture == null && item.camera != null)
		{
			var renderTexture = new RenderTexture(textureSize, textureSize, 16);
			item.camera.targetTexture = renderTexture;
			texture = renderTexture;
		}

		if (item.freezeMannequin)
		{
			foreach (var animator in animators)
			{
				if (animator != null)
				{
					animator.speed = 0;
				}
			}
		}
	}

	protected override bool UsesAbility(Ability ability)
	{
		// A shop model only shows looks; every other ability stays off.
		if (ability is CustomizeAbillity)
		{
			return true;
		}
		ability.enabled = false;
		return false;
	}
}
