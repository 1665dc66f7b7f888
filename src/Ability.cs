/*
 * Base class for an animal's abilities, whose on/off state comes from a list of blocking objects:
 * an ability is active only while that list is empty. The owner calls AbilityAwake and then
 * AbilityStart. After that, AddDeactivator and RemoveDeactivator go through UpdateState, which
 * rechecks the state and, only on a real flip, runs ChangeState and raises StateChanged.
 * ChangeState toggles the GameObject when disableAbilityItself is set and runs the OnActivate or
 * OnDeactivate hook. Unity's enable and disable callbacks feed the same path, guarded by
 * initialized and changingState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public abstract class Ability : MonoBehaviour
{
	/// <summary>
	/// Must be set before AbilityAwake, which compares it with Player.Instance; GetAbility and
	/// GetAbilities also forward to it.
	/// </summary>
	internal Animal animal;
	internal bool playerAbility;
	public bool active { get; protected set; }

	private delegate void AbilityEvent();

	public Action<Ability> StateChanged;
	private event AbilityEvent OnUpdateLevel;

	public bool initialized { get; protected set; }
	/// <summary>
	/// True only while UpdateState runs ChangeState, so the OnEnable or OnDisable caused by its
	/// SetActive does not run the hooks a second time.
	/// </summary>
	private bool changingState;

	[Header("Ability")]
	public bool disableAbilityItself = true;
	[ColorBackground(ColorBackground.ColorType.DebugOnly)]
	public List<UnityEngine.Object> deactivators;
	[ColorBackground(ColorBackground.ColorType.DebugOnly)]
	public int level;

	public virtual void AbilityAwake()
	{
		playerAbility = animal == Player.Instance;
		// Any list set in the inspector is replaced, so every ability starts unblocked until
		// something adds a deactivator.
		deactivators = new List<UnityEngine.Object>();
	}

	public virtual void AbilityStart()
	{
		// Runs the hooks once at start whatever the state, but raises no StateChanged.
		CheckState();
		ChangeState();
		
		initialized = true;
	}

	protected virtual void OnActivate() { }
	protected virtual void OnDeactivate() { }
	
	protected virtual void CheckState()
	{
		active = deactivators.Count == 0;
	}

	protected virtual void OnEnable()
	{
		// Skips the first enable before AbilityStart; state is set up there instead. Skips too the
		// enable that ChangeState's own SetActive makes, as ChangeState runs the hooks itself.
		if (initialized && !changingState)
		{
			CheckState();
			ChangeState();
		}
	}

	protected virtual void OnDisable()
	{
		if (initialized && !changingState)
		{
			// An outside disable forces the ability off without touching deactivators; the next
			// enable recomputes the state from the list.
			active = false;
			OnDeactivate();
		}
	}

	protected virtual void UpdateState()
	{
		bool oldState = active;
		CheckState();

		// Adding a second blocker to an ability that is already inactive changes nothing and fires
		// no event.
		if (active != oldState)
		{
			changingState = true;
			ChangeState();
			changingState = false;

			StateChanged?.Invoke(this);
		}
	}

	protected virtual void ChangeState()
	{
		if (disableAbilityItself)
			gameObject.SetActive(active);

		if (active)
		{
			OnActivate();
		}
		else
		{
			OnDeactivate();
		}
	}

	public void AddDeactivator(UnityEngine.Object deactivator)
	{
		if (!deactivators.Contains(deactivator))
		{
			deactivators.Add(deactivator);
			
			UpdateState();
		}
	}

	public bool RemoveDeactivator(UnityEngine.Object deactivator)
	{
		// The state is rechecked even when nothing was removed; the result only reports whether
		// the object was in the list.
		bool result = deactivators.Remove(deactivator);
		
		UpdateState();

		return result;
	}

	public virtual void Act() { }

	public T GetAbility<T>() where T : Ability
	{
		return animal.GetAbility<T>();
	}

	public List<T> GetAbilities<T>() where T : Ability
	{
		return animal.GetAbilities<T>();
	}
	
	public virtual void UpdateLevel()
	{
		if (OnUpdateLevel != null)
		{
			OnUpdateLevel();
		}
	}

	public void SubscribeForLevelUpdate(Ability source)
	{
		// Each call adds another handler, so subscribing twice to one source runs UpdateLevel
		// twice per level event.
		source.OnUpdateLevel += UpdateLevel;
	}

	public virtual void ApplyCloudData(Animal.CloudAbilitiesData data)
	{
		Debug.LogError("Подгрузка данных для абилки " + GetType() + " еще не готова! Может напишешь? ;)", this);
	}

	public virtual void AnimalOnControllerColliderHit(ControllerColliderHit hit){}
	public virtual void AnimalOnCollisionEnter(Collision col){}
	public virtual void AnimalOnCollisionStay(Collision col){}
	public virtual void AnimalOnCollisionExit(Collision col){}
	public virtual void AnimalOnTriggerEnter(Collider col){}
	public virtual void AnimalOnTriggerStay(Collider col){}
	public virtual void AnimalOnTriggerExit(Collider col){}
}
