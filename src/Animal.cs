using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Any creature: holds its abilities (on its object and children), its body parts and its side,
/// and passes its collisions on to the abilities that asked for them.
/// </summary>
public class Animal : MonoBehaviour
{
	[Serializable]
	public class CloudAbilitiesData
	{
		// Type name of the ability the row is for.
		public string name;
		public float baseLevel;
		public float perLevelBonus;
		public float regeneration;
		public float perLevelRegenerationBonus;
	}

	public enum Side
	{
		Neutral,
		Ally,
		Enemy
	}

	public Transform animalTransform;
	public List<Animator> animators;
	public CharacterController cc;
	public Rigidbody rb;
	public bool useGravity = true;
	public Side side;
	public float size = 1;

	[Prefix("Подгружать значения из облака", "Подгружается лист с именем gameObject", PrefixAttribute.PrefixType.Show)]
	public bool useCloudData;

	[HideInInspector]
	public GameObject mapMark;
	[HideInInspector]
	public Transform mapMarkTransform;

	[NonSerialized]
	public List<Ability> abilities;
	/// <summary>
	/// Abilities that get this animal's collision and trigger messages.
	/// </summary>
	[NonSerialized]
	public List<Ability> collisionCheckers = new List<Ability>();

	private bool abilitiesStarted;

	protected virtual void Awake()
	{
		if (animalTransform == null)
		{
			animalTransform = transform;
		}
		if (cc == null)
		{
			cc = GetComponent<CharacterController>();
		}
		if (rb == null)
		{
			rb = GetComponent<Rigidbody>();
		}
		if (animators == null || animators.Count == 0)
		{
			animators = new List<Animator>(GetComponentsInChildren<Animator>(true));
		}

		// Abilities are awakened here, so an animal just instantiated can be set up at once
		// (SetAlly, Set age...) before its Start.
		AwakeAbilities();
	}

	protected virtual void Start()
	{
		StartAbilities();
	}

	/// <summary>
	/// Finds the abilities not known yet, gives each its animal, loads their cloud values and runs
	/// AbilityAwake on them; safe to call again.
	/// </summary>
	protected void AwakeAbilities()
	{
		if (abilities == null)
		{
			abilities = new List<Ability>();
		}

		var newAbilities = new List<Ability>();
		foreach (var ability in GetComponentsInChildren<Ability>(true))
		{
			// Abilities of another animal below this one (a carried body) are not ours.
			if (abilities.Contains(ability) || OwnerOf(ability) != this)
			{
				continue;
			}
			if (UsesAbility(ability))
			{
				ability.animal = this;
				abilities.Add(ability);
				newAbilities.Add(ability);
			}
		}

		LoadCloudData(newAbilities);

		foreach (var ability in newAbilities)
		{
			ability.AbilityAwake();
		}
	}

	/// <summary>
	/// Runs AbilityStart once on every ability, after all of them are awake.
	/// </summary>
	protected void StartAbilities()
	{
		if (abilitiesStarted)
		{
			return;
		}
		// Picks up abilities added after Awake.
		AwakeAbilities();
		abilitiesStarted = true;

		foreach (var ability in abilities.ToArray())
		{
			ability.AbilityStart();
		}
	}

	protected virtual bool UsesAbility(Ability ability)
	{
		return true;
	}

	private static Animal OwnerOf(Ability ability)
	{
		for (var parent = ability.transform; parent != null; parent = parent.parent)
		{
			var owner = parent.GetComponent<Animal>();
			if (owner != null)
			{
				return owner;
			}
		}
		return null;
	}

	private void LoadCloudData(List<Ability> newAbilities)
	{
		if (!useCloudData || newAbilities.Count == 0 || string.IsNullOrEmpty(GameManager.balanceSheetId))
		{
			return;
		}

		// The sheet is named after the prefab, so clones drop Unity's "(Clone)" suffix.
		var rows = BalanceCoreExtensions.ReadSheet<CloudAbilitiesData>(GameManager.balanceSheetId, name.Replace("(Clone)", string.Empty).Trim());
		if (rows == null)
		{
			return;
		}
		foreach (var row in rows)
		{
			var ability = newAbilities.Find(a => a.GetType().Name == row.name);
			if (ability != null)
			{
				ability.ApplyCloudData(row);
			}
		}
	}

	public T GetAbility<T>() where T : Ability
	{
		if (abilities == null)
		{
			AwakeAbilities();
		}
		for (int i = 0; i < abilities.Count; i++)
		{
			if (abilities[i] is T ability)
			{
				return ability;
			}
		}
		return null;
	}

	public Ability GetAbility(Type type)
	{
		if (type == null)
		{
			return null;
		}
		if (abilities == null)
		{
			AwakeAbilities();
		}
		return abilities.Find(ability => type.IsInstanceOfType(ability));
	}

	/// <summary>
	/// A new list each call, so the caller may change it.
	/// </summary>
	public List<T> GetAbilities<T>() where T : Ability
	{
		if (abilities == null)
		{
			AwakeAbilities();
		}
		var result = new List<T>();
		foreach (var ability in abilities)
		{
			if (ability is T typed)
			{
				result.Add(typed);
			}
		}
		return result;
	}

	// Checkers may remove themselves while handling a message, so each loop runs over a copy.
	private void OnControllerColliderHit(ControllerColliderHit hit)
	{
		foreach (var checker in collisionCheckers.ToArray())
		{
			if (checker != null)
			{
				checker.AnimalOnControllerColliderHit(hit);
			}
		}
	}

	private void OnCollisionEnter(Collision col)
	{
		foreach (var checker in collisionCheckers.ToArray())
		{
			if (checker != null)
			{
				checker.AnimalOnCollisionEnter(col);
			}
		}
	}

	private void OnCollisionStay(Collision col)
	{
		foreach (var checker in collisionCheckers.ToArray())
		{
			if (checker != null)
			{
				checker.AnimalOnCollisionStay(col);
			}
		}
	}

	private void OnCollisionExit(Collision col)
	{
		foreach (var checker in collisionCheckers.ToArray())
		{
			if (checker != null)
			{
				checker.AnimalOnCollisionExit(col);
			}
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		foreach (var checker in collisionCheckers.ToArray())
		{
			if (checker != null)
			{
				checker.AnimalOnTriggerEnter(col);
			}
		}
	}

	private void OnTriggerStay(Collider col)
	{
		foreach (var checker in collisionCheckers.ToArray())
		{
			if (checker != null)
			{
				checker.AnimalOnTriggerStay(col);
			}
		}
	}

	private void OnTriggerExit(Collider col)
	{
		foreach (var checker in collisionCheckers.ToArray())
		{
			if (checker != null)
			{
				checker.AnimalOnTriggerExit(col);
			}
		}
	}
}
