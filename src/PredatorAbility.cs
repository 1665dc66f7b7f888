/*
 * Lets a predator eat enemies that die within reach. CheckItem looks at enemy animals with Health
 * and no CarAbility: a dead one goes to EatAbility, and a living one is watched so that its death
 * inside the eat trigger hands it over then. UncheckItem does nothing, so watching continues after
 * the enemy leaves.
 */
using System;
using UnityEngine;

[Prefix("Хищник", "Predator", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(EatAbility))]
public class PredatorAbility : Ability, IItemChecker
{
    public PlayerTriggerCollider triggerCollider;
    public bool playerCanMoveAnimals = false;
    private EatAbility eatAbility;
    public override void AbilityStart()
    {
        base.AbilityStart();
        eatAbility = animal.GetAbility<EatAbility>();
        triggerCollider.itemCheckers.Add(this);
    }
    public void CheckItem(GameObject item)
    {
        // The true argument also finds Animals on inactive children.
        Animal otherAnimal = item.GetComponentInChildren<Animal>(true);
        if (otherAnimal != null && otherAnimal.enabled)
        {
            if (otherAnimal.side != animal.side)
            {
                Health otherAnimalHealth = otherAnimal.GetAbility<Health>();
                if (otherAnimalHealth != null)
                {
                    CarAbility car = otherAnimal.GetAbility<CarAbility>();
                    if (car != null)
                    {
                        return;
                    }

                    if (otherAnimalHealth.Value == 0)
                    {
                        // Hands the body over through OnOtherAnimalDies when it is in the eat
                        // trigger, then calls CheckItem directly as well.
                        OnOtherAnimalDies(otherAnimalHealth, null);
                        eatAbility.CheckItem(item);
                    }
                    else
                    {
                        // Living enemies are watched, each animal once however often it comes in.
                        otherAnimalHealth.Death -= OnOtherAnimalDies;
                        otherAnimalHealth.Death += OnOtherAnimalDies;
                    }
                }
            }
        }
    }
    public void UncheckItem(GameObject item)
    {
    }
    private void OnOtherAnimalDies(Health health, string source)
    {
        GameObject gameObject = health.animal.gameObject;
        // Eats only if the body is inside EatAbility's own trigger.
        if (eatAbility.trigger.collidedObjects.Contains(gameObject))
        {
            eatAbility.CheckItem(gameObject);
        }
    }
}
