/*
 * Sleep action that, once activated, hides controls, freezes the animal, fades to black, pauses
 * game time and then restores everything and refills health and sleepiness. It becomes available
 * while the trigger collider reports a Home, and Sleepinness calls ForcedSleep when the stat runs
 * low. Only one SleepCoroutine runs at a time; the stored handle is cleared at its end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[Prefix("Сон")]
[RequiredAbility(typeof(Sleepinness))]
public class SleepAbility : ActiveAbility, IItemChecker
{
    public Sprite sleepSprite;

    public PlayerTriggerCollider triggerCollider;

    public float sleepTime = 5f;

    public float forcedSleepRegen = 30f;

    private Sleepinness sleepiness;

    private Health health;

    private Home home;

    private List<Ability> disabledAbilities;

    private Coroutine sleepCoroutine;

    public override void AbilityStart()
    {
        base.AbilityStart();

        health = this.GetAbility<Health>();
        sleepiness = this.GetAbility<Sleepinness>();

        // Registers with the trigger collider so CheckItem and UncheckItem are called for objects
        // entering and leaving it.
        triggerCollider.itemCheckers.Add(this);
        gameObject.SetActive(false);
    }

    public override void Act()
    {
        base.Act();

        if (sleepCoroutine == null)
            sleepCoroutine = StartCoroutine(SleepCoroutine(10000));
    }

    public void CheckItem(GameObject item)
    {
        Home home = item.GetComponent<Home>();
        if (home != null)
        {
            this.home = home;

            // The Home object itself is the activator key, so UncheckItem for the same object
            // removes it.
            AddActivator(item);

            return;
        }
    }

    public void UncheckItem(GameObject item)
    {
        this.RemoveActivator(item);
    }

    public void ForcedSleep()
    {
        AddActivator(this);

        if (sleepCoroutine == null)
        {
            // A sleep already in progress runs on to its waking, so two coroutines never restore
            // constraints or timeScale out of step and its own restore is never skipped.
            sleepCoroutine = StartCoroutine(SleepCoroutine(forcedSleepRegen));
        }
    }

    private IEnumerator SleepCoroutine(float sleepinnessRegen)
    {
        // The coroutine starts after the first yield-free statements; the sleep button is hidden
        // for the whole sleep.
        button.gameObject.SetActive(false);

        if (animal.cc != null)
        {
            animal.cc.enabled = false;
        }

        // The rigidbody constraints are saved here and written back on waking, undoing the
        // FreezeAll below.
        RigidbodyConstraints constraints = animal.rb != null ? animal.rb.constraints : 0;

        disabledAbilities = new List<Ability>();
        foreach (Ability ability in animal.abilities)
        {
            // Only abilities active right now are recorded, so waking lifts this deactivator just
            // from those and leaves already-inactive ones alone.
            if (ability != this && ability.gameObject.activeSelf)
            {
                disabledAbilities.Add(ability);
                ability.AddDeactivator(this);
            }
        }

        if (animal.rb != null)
        {
            animal.rb.constraints = RigidbodyConstraints.FreezeAll;
        }

        UIController.Instance.SetControlButtons(false);
        UIController.Instance.FadeTo(Color.black, 1f);
        // This wait runs on scaled time, so it must come before timeScale is set to zero or it
        // would never end.
        yield return new WaitForSeconds(1.5f);

        Time.timeScale = 0f;
        UIController.Instance.ShowProgressBar(sleepSprite, 0, 1f, 5f, true);
        var startTime = Time.realtimeSinceStartup;

        // With timeScale at zero, the sleep is timed on realtimeSinceStartup: six real seconds
        // after the fade.
        while (startTime + 6 > Time.realtimeSinceStartup)
        {
            yield return null;
        }

        Time.timeScale = 1f;
        UIController.Instance.FadeTo(new Color(0, 0, 0, 0), 1f);

        UIController.Instance.SetControlButtons(true);

        if (animal.rb != null)
        {
            animal.rb.constraints = constraints;
        }

        if (animal.cc != null)
        {
            animal.cc.enabled = true;
        }

        foreach (Ability disabledAbility in disabledAbilities)
        {
            disabledAbility.RemoveDeactivator(this);
        }

        // Waking always refills health fully; sleepiness gains the amount passed in, 10000 for a
        // voluntary sleep or forcedSleepRegen for a forced one.
        health.Value = health.maxValue;
        sleepiness.Regen(sleepinnessRegen);

        // Removes the activator ForcedSleep added; a voluntary sleep keeps its Home activator
        // until UncheckItem.
        RemoveActivator(this);
        sleepCoroutine = null;
    }
}
