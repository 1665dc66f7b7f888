/*
 * Extends the base ability with a second list, activators: the ability is active only with no
 * deactivators and at least one activator. For the player it shows or hides a UI button and its
 * cooldown child as the state changes. While enabled, it is registered for per-frame updates. Each
 * update first drops destroyed activators and then calls OnActiveAbilityUpdate. Act plays one
 * random clip from actionSounds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class ActiveAbility : Ability, IUpdatable
{
	[Header("Active")]
	[ColorBackground(ColorBackground.ColorType.DebugOnly)] [SerializeField] 
	protected List<UnityEngine.Object> activators;
	
	[ColorBackground(ColorBackground.ColorType.GUI)]
	[Tooltip("Кнопка на канвасе. Только для игрока.")]
	public Button button;

	[ColorBackground(ColorBackground.ColorType.GUI)]
	public Sprite buttonSprite;

	[ColorBackground(ColorBackground.ColorType.GUI)] 
	protected btnCd buttonCoolDown;
	
	public List<AudioClip> actionSounds;

	[ColorBackground(ColorBackground.ColorType.GUI)]
	public bool disableButtonOnDeactivate = true;
	[ColorBackground(ColorBackground.ColorType.GUI)]
	public bool changeInteractableValue = true;

	public override void AbilityAwake()
	{
		base.AbilityAwake();

		// Null clips are removed in place, and the index steps back after RemoveAt so the next
		// element is not skipped; Act can then pick any clip without a check.
		for (int i = 0; i < actionSounds.Count; i++)
		{
			if (actionSounds[i] == null)
			{
				actionSounds.RemoveAt(i);
				i--;
			}
		}
		
		// Starts empty, so the ability stays inactive until something calls AddActivator.
		activators = new List<UnityEngine.Object>();
	}
	
	public override void AbilityStart()
	{
		base.AbilityStart();
		
		if (playerAbility && button != null)
		{
			// Looked up only after base.AbilityStart, so the start-time ChangeState finds it null
			// and leaves the cooldown widget alone. The true argument includes inactive children.
			buttonCoolDown = button.GetComponentInChildren<btnCd>(true);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		UpdatableExtensions.EnableUpdates(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		UpdatableExtensions.DisableUpdates(this);
	}

	void IUpdatable.OnUpdate()
	{
		for (int i = 0; i < activators.Count; i++)
		{
			// Destroyed Unity objects compare equal to null. Each removal rechecks the state at
			// once, so losing the last activator turns the ability off during this update.
			if (activators[i] == null)
			{
				activators.RemoveAt(i);
				UpdateState();
				i--;
			}
		}
		
		OnActiveAbilityUpdate();
	}

	protected virtual void OnActiveAbilityUpdate(){}

	public override void Act()
	{
		base.Act();
		
		if (actionSounds.Count > 0)
		{
			SoundManager.PlaySound(actionSounds.RandomItem(), 1, false, animal.animalTransform);
		}
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		
		if (animal == Player.Instance && button != null)
		{
			if (changeInteractableValue)
			{
				button.interactable = true;
			}

			if (disableButtonOnDeactivate)
			{
				button.gameObject.SetActive(true);
			}
		}
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		
		if (animal == Player.Instance && button != null)
		{
			if (changeInteractableValue)
			{
				button.interactable = false;
			}

			if (disableButtonOnDeactivate)
			{
				button.gameObject.SetActive(false);
			}
		}
	}

	protected override void CheckState()
	{
		active = deactivators.Count == 0 && activators.Count > 0;
	}

	protected override void ChangeState()
	{
		if (disableAbilityItself)
			gameObject.SetActive(active);

		base.ChangeState();

		// The cooldown overlay follows the state only when changeInteractableValue is set.
		if (buttonCoolDown != null && changeInteractableValue)
		{
			buttonCoolDown.gameObject.SetActive(active);
		}
	}

	public void AddActivator(UnityEngine.Object activator)
	{
		if (!activators.Contains(activator))
		{
			activators.Add(activator);
			UpdateState();
		}
	}
	public bool RemoveActivator(UnityEngine.Object activator)
	{
		bool result = false;
		
		// Removes every occurrence; the result is true if at least one was removed.
		while (activators.Remove(activator))
		{
			result = true;
		}
		
		UpdateState();

		return result;
	}

	public virtual void ClearActivators()
	{
		activators.Clear();
		// Unless a subclass overrides CheckState, this turns the ability off.
		UpdateState();
	}
}
