/*
 * Recruits same-side animals carrying an AllyAbility into the player's group, up to a size set by
 * level, and stores the group in PlayerPrefs so it is rebuilt at start. Recruitable animals become
 * activators through CheckItem; Act picks one at random and AddAlly binds it, hooks its death and
 * saves. A death removes the ally and saves again. In multiplayer the ability disables itself and
 * skips all setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Prefix("Группа", "Group")]
public class GetAllysAbility : ActiveAbility, IItemChecker
{
    public int alliesPerLevel = 1;

    public PlayerTriggerCollider triggerCollider;
    [SerializeField][ColorBackground(ColorBackground.ColorType.DebugOnly)]
    List<AllyAbility> inTriggerAllies;
    public List<AllyAbility> allies;

    public Action<GetAllysAbility, AllyAbility> AllyAdded;

    MakeChildAbility makeChildAbility;

    public override void AbilityStart()
    {
        // Returning before base.AbilityStart leaves the lists unset and the trigger unregistered,
        // so nothing else in this class is prepared in multiplayer.
        if (GameManager.Instance.IsMultiplayer)
        {
            if (button != null)
                button.gameObject.SetActive(false);
            AddDeactivator(this);
            return;
        }

        base.AbilityStart();

        inTriggerAllies = new List<AllyAbility>();
        allies = new List<AllyAbility>();

        triggerCollider.itemCheckers.Add(this);

        makeChildAbility = GetAbility<MakeChildAbility>();
        LoadAllies();
    }

    private void LoadAllies()
    {
        // A missing key reads as 0, so a fresh profile loads no allies.
        int count = PlayerPrefs.GetInt("alliesCount");
        for (int i = 0; i < count; i++)
            LoadAlly(i);
    }

    private void LoadAlly(int i)
    {
        string allyName = PlayerPrefs.GetString($"ally_{i}_name");
        Animal tempAnimal = InstantiateAlly(allyName);
        AllyAbility allyAbility = tempAnimal.GetAbility<AllyAbility>();
        // Stored 0 means the ally can no longer make a child; SaveAlly writes the same mapping, so
        // the flag survives a save and load.
        bool canMakeChild = PlayerPrefs.GetInt($"ally_{i}_canMakeChild") == 0 ? false : true;
        allyAbility.iFuckedWithYou = !canMakeChild;
        LoadCustomizes(i, tempAnimal);

        allyAbility.SetAlly(animal);
        allies.Add(allyAbility);

        Health allyHealth = allyAbility.GetAbility<Health>();
        if (allyHealth != null)
            allyHealth.Death += OnAllyDies;
    }

    private Animal InstantiateAlly(string allyName)
    {
        Animal prefab = GamePrefabs.Prefabs.allies.FirstOrDefault(b => b.name.Equals(allyName));
        // If the stored name matches no prefab, for instance an empty name, a random ally prefab
        // is spawned instead.
        if (prefab == null)
            prefab = GamePrefabs.Prefabs.allies.RandomItem();

        return Instantiate(prefab, animal.animalTransform.position.RandomizeXZ(4, 6), animal.animalTransform.rotation);
    }

    private static void LoadCustomizes(int i, Animal tempAnimal)
    {
        List<CustomizeAbillity> customizes = tempAnimal.GetAbilities<CustomizeAbillity>();
        foreach (CustomizeAbillity customize in customizes)
        {
            // Defaults to -1 when the customization was never saved.
            int customizeIndex = PlayerPrefs.GetInt($"ally_{i}_customize_{customize.name}", -1);
            customize.selected = customizeIndex;
        }
    }

    public void SaveAllies()
    {
        // Only the first alliesCount entries are read back, so keys left from a larger earlier
        // group are ignored.
        PlayerPrefs.SetInt("alliesCount", allies.Count);
        for (int i = 0; i < allies.Count; i++)
        {
            SaveAlly(i);
        }
    }

    private void SaveAlly(int i)
    {
        // Unity appends (Clone) to instantiated objects; stripping it lets InstantiateAlly match
        // the prefab name on load.
        PlayerPrefs.SetString($"ally_{i}_name", allies[i].animal.name.Replace("(Clone)", string.Empty));
        PlayerPrefs.SetInt($"ally_{i}_canMakeChild", allies[i].iFuckedWithYou ? 0 : 1);
        SaveCustomizes(i);
    }

    private void SaveCustomizes(int i)
    {
        List<CustomizeAbillity> customizes = allies[i].GetAbilities<CustomizeAbillity>();
        foreach (var customize in customizes)
        {
            PlayerPrefs.SetInt($"ally_{i}_customize_{customize.name}", customize.selected);
        }
    }

    public override void Act()
    {
        base.Act();

        // The group holds at most level × alliesPerLevel + 1 animals: at level 2 with one per
        // level the cap is 3, so Act refuses once three allies exist.
        if (allies.Count >= (level * alliesPerLevel + 1))
        {
            GameManager.Instance.ShowInfo("Upgrade your group ability in shop to get more animals!");
            return;
        }
        UnityEngine.Object ally = activators.FindAll(o => (o as AllyAbility) != null).RandomItem();
        if (ally != null)
            AddAlly(ally as AllyAbility);
    }

    public void AddAlly(AllyAbility ally)
    {
        if (!ally.isAlly)
        {
            ally.SetAlly(animal);

            Health allyHealth = ally.GetAbility<Health>();
            if (allyHealth != null)
                allyHealth.Death += OnAllyDies;

            // Removing it from the activators keeps the new ally from being offered again.
            RemoveActivator(ally);

            allies.Add(ally);
            GameManager.Instance.ShowInfo("You've got a new animal in your group!");
            AllyAdded?.Invoke(this, ally);

            SaveAllies();
        }
    }

    private void OnAllyDies(Health allyHealth, string source)
    {
        AllyAbility alliance = allyHealth.GetAbility<AllyAbility>();
        if (alliance)
        {
            allies.Remove(alliance);
            SaveAllies();
        }
    }

    public void CheckItem(GameObject item)
    {
        Animal animal = item.GetComponent<Animal>();
        if ((animal != null) && (animal.side == this.animal.side))
        {
            AllyAbility alliance = animal.GetAbility<AllyAbility>();
            // An animal qualifies only with an active, not yet allied AllyAbility and either no
            // Health or Health above zero; the AllyAbility component, not the GameObject, is
            // added.
            bool active = (alliance != null) && alliance.active && !alliance.isAlly;
            
            Health health = animal.GetAbility<Health>();
            bool healthIsGood = (health == null) || (health.Value > 0);

            if (active)
            {
                if (healthIsGood)
                    AddActivator(alliance);
            }

        }
    }

    public void UncheckItem(GameObject item)
    {
        // Both the GameObject and its AllyAbility are removed, since CheckItem registers the
        // component.
        RemoveActivator(item);

        Animal animal = item.GetComponent<Animal>();
        if (animal != null)
        {
            AllyAbility alliance = animal.GetAbility<AllyAbility>();
            RemoveActivator(alliance);
        }
    }
}
