/*
 * Keeps a parent animal's children across sessions with PlayerPrefs. At start, outside
 * multiplayer, it respawns the saved children and grown children and listens to
 * MakeChildAbility.ChildBorn for new ones. Young children sit in childs until GrowChilds or
 * StartGrowUp empties it; grown ones move to grownChilds, whose positions are written under
 * indexed keys and dropped once that child becomes an ally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Prefix("Родитель", null, PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(MakeChildAbility), typeof(GetAllysAbility))]
public class ParentAbility : Ability
{
    public Age growUpAge;
    public List<ChildAbility> childs;
    public List<GrownChild> grownChilds;
    /// <summary>
    /// Receives a copy of the children as they were before growing.
    /// </summary>
    public Action<ParentAbility, List<ChildAbility>> ChildsGrown;
    private MakeChildAbility makeChildAbility;
    private GetAllysAbility getAllysAbility;
    public override void AbilityStart()
    {
        if (GameManager.Instance.IsMultiplayer)
        {
            // In multiplayer the ability deactivates itself and loads nothing.
            AddDeactivator(this);
            return;
        }
        base.AbilityStart();
        makeChildAbility = this.GetAbility<MakeChildAbility>();
        getAllysAbility = this.GetAbility<GetAllysAbility>();
        childs = new List<ChildAbility>();
        grownChilds = new List<GrownChild>();
        LoadChilds();
        LoadGrownsChilds();
        makeChildAbility.ChildBorn += OnChildBorn;
    }
    private void LoadChilds()
    {
        // GetInt gives 0 for a missing key, so a fresh save spawns no children.
        int childsCount = PlayerPrefs.GetInt("childsCount");
        for (int i = 0; i < childsCount; i++)
        {
            var child = SpawnChild();
            child.animal.animalTransform.position = child.animal.animalTransform.position.RandomizeXZ(1);
            childs.Add(child);
        }
        // Children are started only after all of them are spawned.
        foreach (ChildAbility child in childs)
        {
            child.ForceStart();
        }
        if (childs.Count > 0)
        {
            // StartGrowUp makes the loaded children allies of this animal and empties childs.
            StartGrowUp();
        }
    }
    public void LoadGrownsChilds()
    {
        int grownsChildsCount = PlayerPrefs.GetInt("grownChildsCount");
        for (int i = 0; i < grownsChildsCount; i++)
        {
            // Reads the strings SaveGrownChilds writes with Vector3.ToString.
            string position = PlayerPrefs.GetString("grownChild_" + i);
            Vector3 pos = position.Vector3FromString();
            ChildAbility child = SpawnChild();
            child.ForceStart();
            child.animal.animalTransform.position = pos;
            child.GetAbility<AgeAbility>().Set(growUpAge);
            // A restored grown child leaves the saved list when it becomes an ally, as a newly
            // grown one does.
            child.GetAbility<AllyAbility>().BecameAlly += OnChildBecomeAlly;
            GrownChild grownChild = new GrownChild(child, pos);
            grownChilds.Add(grownChild);
        }
    }
    public void OnChildBorn(ChildAbility child)
    {
        childs.Add(child);
        Health health = child.GetAbility<Health>();
        health.Death += OnChildDies;
    }
    /// <summary>
    /// The empty check runs after any death reported here: once childs is empty a message shows and
    /// MakeChildAbility's own deactivator is lifted.
    /// </summary>
    public void OnChildDies(Health health, string source)
    {
        ChildAbility childAbility = health.GetAbility<ChildAbility>();
        if (childAbility)
        {
            // Lifts the deactivator keyed by this child on MakeChildAbility.
            makeChildAbility.RemoveDeactivator(childAbility);
            childs.Remove(childAbility);
        }
        if (childs.Count == 0)
        {
            GameManager.Instance.ShowInfo("All your kids starved!");
            makeChildAbility.RemoveDeactivator(makeChildAbility);
        }
    }
    public void GrowChilds()
    {
        // GrowChild removes the first child each pass, so the loop stops; ChildsGrown receives the
        // children as they were before.
        var grown = new List<ChildAbility>(childs);
        while(childs.Count > 0)
        {
            GrowChild(childs[0]);
        }
        ChildsGrown?.Invoke(this, grown);
    }
    /// <summary>
    /// Sets the adult age, moves the child from childs to grownChilds with its current position,
    /// spawns particles and saves, so GrowChilds saves once per child.
    /// </summary>
    private void GrowChild(ChildAbility grownChild)
    {
        AgeAbility childAge = grownChild.GetAbility<AgeAbility>();
        childAge.Set(growUpAge);
        childs.Remove(grownChild);
        makeChildAbility.RemoveDeactivator(grownChild);
        GrownChild grown = new GrownChild(grownChild, grownChild.animal.animalTransform.position);
        Instantiate(GamePrefabs.Prefabs.childGrowUpParticles, grownChild.transform.position, GamePrefabs.Prefabs.childGrowUpParticles.transform.rotation);
        grownChilds.Add(grown);
        AllyAbility allyAbility = grownChild.GetAbility<AllyAbility>();
        if (allyAbility != null)
        {
            allyAbility.BecameAlly += OnChildBecomeAlly;
        }
        SaveGrownChilds();
    }
    /// <summary>
    /// Entries past the new count stay in PlayerPrefs, but loading reads only up to
    /// grownChildsCount.
    /// </summary>
    public void OnChildBecomeAlly(AllyAbility ally)
    {
        grownChilds.RemoveAll(o => o.child.animal == ally.animal);
        SaveGrownChilds();
    }
    private void SaveGrownChilds()
    {
        PlayerPrefs.SetInt("grownChildsCount", grownChilds.Count);
        for (int i = 0; i < grownChilds.Count; i++)
        {
            GrownChild grownChild = grownChilds[i];
            PlayerPrefs.SetString("grownChild_" + i, grownChild.position.ToString());
        }
    }
    /// <summary>
    /// Removes the first entry for this child by reference, then rewrites the count and positions
    /// as SaveGrownChilds does.
    /// </summary>
    public void RemoveGrownChild(ChildAbility grownChild)
    {
        for (int i = 0; i < grownChilds.Count; i++)
        {
            if (grownChilds[i].child == grownChild)
            {
                grownChilds.RemoveAt(i);
                break;
            }
        }
        PlayerPrefs.SetInt("grownChildsCount", grownChilds.Count);
        for (int i = 0; i < grownChilds.Count; i++)
        {
            GrownChild grown = grownChilds[i];
            PlayerPrefs.SetString("grownChild_" + i, grown.position.ToString());
        }
    }
    /// <summary>
    /// Children with an AllyAbility that are not already grown become allies of this animal and
    /// join GetAllysAbility.allies; childs is then cleared, so children without an AllyAbility
    /// leave it too.
    /// </summary>
    public void StartGrowUp()
    {
        foreach(ChildAbility child in childs)
        {
            AllyAbility ally = child.GetAbility<AllyAbility>();
            if (ally != null && !grownChilds.Exists(o => o.child == child))
            {
                ally.SetAlly(animal);
                getAllysAbility.allies.Add(ally);
            }
        }
        childs.Clear();
    }
    private ChildAbility SpawnChild()
    {
        // Picks a random ally prefab that has a ChildAbility and places it near the parent, 0.1
        // up.
        Animal animal = Instantiate(GamePrefabs.Prefabs.allies.Where(b => b.GetComponentInChildren<ChildAbility>() != null).ToArray().RandomItem(), this.animal.animalTransform.position.RandomizeXZ(1) + 0.1f * Vector3.up, Quaternion.identity);
        ChildAbility childAbility = animal.GetAbility<ChildAbility>();
        childAbility.parent = this;

        return childAbility;
    }

    public class GrownChild
    {
        public ChildAbility child;
        /// <summary>
        /// Recorded when the child grows or is loaded and not updated as it moves; this is the
        /// value saved.
        /// </summary>
        public Vector3 position;
        public GrownChild(ChildAbility _child, Vector3 _position)
        {
            child = _child;
            position = _position;
        }
    }
}
