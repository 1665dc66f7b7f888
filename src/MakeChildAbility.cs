/*
 * Breeds the animal with an ally at a home. When the trigger reports a Home while some ally is
 * available, the home is stored, MovedToHome fires and the item becomes an activator. Act then
 * picks a random eligible ally and runs MakeChildCoroutine. The coroutine locks movement, plays
 * particles and a fade, then either spawns eggs that hatch after eggGrowTimer or spawns children
 * at once, before it removes and destroys the ally, fires Done and clears activators. Each child
 * is a random prefab with a ChildAbility, aged to targetAge and linked to the home and both
 * parents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Prefix("Размножение", "Здесь же настраивается, яйцекладущее ли животное", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(GetAllysAbility), typeof(ParentAbility))]
public class MakeChildAbility : ActiveAbility, IItemChecker
{
    public Action MovedToHome;  // Вызывается, когда дошли до дома

    public Action<ChildAbility> ChildBorn;
    public Action Done;

    public Age targetAge;

    public PlayerTriggerCollider triggerCollider;

    public bool useEggs;
    public Sprite eggSprite;
    public List<GameObject> eggs;
    public float eggGrowTimer = 60;
    public int childsPerBirth = 1;

    // Cashed
    GetAllysAbility getAllysAbility;
    MoveAbility moveAbility;
    ParentAbility parentAbility;

    Home home = null;

    public override void AbilityStart()
    {
        base.AbilityStart();

        triggerCollider.itemCheckers.Add(this);

        getAllysAbility = GetAbility<GetAllysAbility>();

        moveAbility = GetAbility<MoveAbility>();

        parentAbility = GetAbility<ParentAbility>();
    }

    public override void Act()
    {
        base.Act();

        // RemoveAll works on a copy, so mates filtered out here stay in getAllysAbility.allies.
        List<AllyAbility> availableMates = new List<AllyAbility>(getAllysAbility.allies);
        // Excludes allies flagged iFuckedWithYou and those whose ChildAbility is active, matching
        // the check in CheckItem.
        availableMates.RemoveAll(o => o.iFuckedWithYou || (o.GetAbility<ChildAbility>() != null && o.GetAbility<ChildAbility>().active));
        AllyAbility female = availableMates.RandomItem();

        // Without a mate or a known home, the activation is dropped by clearing activators.
        if (female == null || home == null)
        {
            ClearActivators();
            return;
        }

        StartCoroutine(MakeChildCoroutine(female));
    }

    public void CheckItem(GameObject item)
    {
        Home home = item.GetComponent<Home>();
        if (home != null)
        {
            if (getAllysAbility.allies.Count > 0)
            {
                bool canFuck = getAllysAbility.allies.Exists(b => !b.iFuckedWithYou && (b.GetAbility<ChildAbility>() == null || !b.GetAbility<ChildAbility>().active));
                if (canFuck)
                {
                    this.home = home;
                    if (MovedToHome != null) MovedToHome();
                    // The home object itself becomes the activator, and UncheckItem removes it
                    // when it leaves the trigger.
                    AddActivator(item);
                }
            }
        }
    }

    public void Restart()
    {
        PlayerPrefs.SetInt("alliesCount", 0);
        PlayerPrefs.SetInt("childsCount", 0);
        PlayerPrefs.SetInt("grownChildsCount", 0);
    }

    public void UncheckItem(GameObject item)
    {
        RemoveActivator(item);
    }

    #region IOS
    IEnumerator MakeChildCoroutine(AllyAbility female)
    {
        // Self-deactivation blocks another Act while the sequence runs; it is lifted at the end
        // together with this animal's movement lock.
        AddDeactivator(this);
        // The mate is moved onto the home's spawn point and this animal is turned to face it.
        female.animal.animalTransform.position = home.spawnObjectsTarget.position;
        animal.animalTransform.LookAt(female.transform.position.XZ(animal.animalTransform.position));
        moveAbility.AddDeactivator(this);
        female.GetAbility<MoveAbility>().AddDeactivator(this);
        female.AddDeactivator(this);

        Instantiate(GamePrefabs.Prefabs.makeChildParticles, female.animal.animalTransform.position, GamePrefabs.Prefabs.makeChildParticles.transform.rotation);
        // A two-second wait, polled each frame, comes before the 4-second blackout.
        float t = Time.time + 2;
        while (t > Time.time)
            yield return 0;

        UIController.Instance.SetControlButtons(false);
        UIController.Instance.FadeTo(Color.black, 1);
        yield return new WaitForSeconds(4);
        UIController.Instance.FadeTo(new Color(0, 0, 0, 0), 1);
        UIController.Instance.SetControlButtons(true);

        if (useEggs)
        {
            for (int i = 0; i < childsPerBirth; i++)
                SpawnEgg();
            // Movement is returned during incubation; the progress bar shows elapsed time over
            // eggGrowTimer, so 15 s into 60 s shows 0.25.
            moveAbility.RemoveDeactivator(this);

            float eggSpawnTime = Time.time;
            while (eggSpawnTime + eggGrowTimer > Time.time)
            {
                float progress = (Time.time - eggSpawnTime) / eggGrowTimer;
                UIController.Instance.ShowProgress(eggSprite, progress, 1, false);
                yield return 0;
            }

            moveAbility.AddDeactivator(this);

            UIController.Instance.SetControlButtons(false);
            UIController.Instance.FadeTo(Color.black, 1);
            yield return new WaitForSeconds(1);

            // Hatches every egg in the list, including any already there before this birth, and
            // places each child where its egg was.
            while (eggs.Count > 0)
            {
                MakeChild(female, eggs[0].transform.position);
                Destroy(eggs[0]);
                eggs.RemoveAt(0);
            }

            UIController.Instance.FadeTo(new Color(0, 0, 0, 0), 1);
            UIController.Instance.SetControlButtons(true);
        }
        else
        {
            for (int i = 0; i < childsPerBirth; i++)
                MakeChild(female, animal.animalTransform.position.RandomizeXZ(1) + 0.1f*Vector3.up);
        }

        // The mate is removed from allies and the list is saved before its object is destroyed.
        if (female != null)
        {
            getAllysAbility.allies.Remove(female);
            getAllysAbility.SaveAllies();
            Destroy(female.animal.gameObject);
        }

        if (Done != null) Done();

        moveAbility.RemoveDeactivator(this);
        RemoveDeactivator(this);

        // Removes activators one at a time through RemoveActivator instead of clearing the list
        // directly.
        while (activators.Count > 0)
            RemoveActivator(activators[0]);
    }

    void SpawnEgg()
    {
        // Eggs go to the home's spawn point when a home is known, otherwise to this animal's
        // position, raised 0.1 units.
        GameObject egg = Instantiate(GamePrefabs.Prefabs.egg, (!home ? animal.animalTransform.position.RandomizeXZ(1) : home.spawnObjectsTarget.position.RandomizeXZ(1)) + 0.1f * Vector3.up, Quaternion.identity);
        eggs.Add(egg);
    }

    ChildAbility MakeChild(AllyAbility female, Vector3 targetPosition)
    {
        // Only ally prefabs that carry a ChildAbility in their hierarchy are candidates.
        Bot[] bots = GamePrefabs.Prefabs.allies.Where(b => b.GetComponentInChildren<ChildAbility>()).ToArray();

        Animal child = Instantiate(bots.RandomItem(), targetPosition, Quaternion.identity);

        ChildAbility childAbility = child.GetAbility<ChildAbility>();

        AgeAbility age = child.GetAbility<AgeAbility>();

        age.Set(targetAge);

        childAbility.home = home;

        if (female != null)
            childAbility.parentFemale = female.animal;
        childAbility.parent = parentAbility;

        // Each child deactivates this ability, so no further breeding happens until the parent
        // removes that deactivator as the child grows up or dies.
        AddDeactivator(childAbility);

        if (ChildBorn != null) ChildBorn(childAbility);

        return childAbility;
    }
    #endregion
}
