/*
 * Lets an animal eat Food that its trigger reports in range, restoring Health, Satiety and Venom
 * as the meal goes on. CheckItem and UncheckItem keep the activator list in step with the trigger
 * and with each food's Destroyed event. Act or Eat sets currentFood, and OnActiveAbilityUpdate
 * then eats a share each frame while a meal and an activator both exist; Ate ends the eating
 * animation.
 */
using System;
using UnityEngine;

[UsesAnimation("eat")]
[Prefix("Способность есть")]
[RequiredAbility(typeof(Satiety), typeof(Health))]
public class EatAbility : ActiveAbility, IItemChecker
{
    public float eatTime = 3.5f;
    public int specialFoodReward = 200;

    public Action<Food> StartEating;
    public Action<Food> EndEating;
    public Action<Food> AteFood;

    public PlayerTriggerCollider trigger;

    public Food currentFood;

    Health health;
    Satiety satiety;
    Venom venom;

    public override void AbilityStart()
    {
        base.AbilityStart();

        health = GetAbility<Health>();
        satiety = GetAbility<Satiety>();
        // Venom is not listed in RequiredAbility, so it may be null; the update loop checks each
        // cached ability before using it.
        venom = GetAbility<Venom>();

        trigger.itemCheckers.Add(this);
    }

    public override void Act()
    {
        // An ongoing meal is kept; only when nothing is being eaten does the most recently added
        // activator become the food.
        if ((activators.Count > 0) && (currentFood == null))
            currentFood = activators.LastItem() as Food;

        Eat(currentFood);
    }

    public void Eat(Food setFood)
    {
        currentFood = setFood;
        if (button != null)
            button.gameObject.SetActive(false);
        if ((setFood != null) && (setFood.useDestroyWithEffect))
            DestroyManager.RefreshTimer(setFood.gameObject);
        
        StartEating?.Invoke(setFood);
        if (playerAbility)
            UIController.Instance.ResetProgressBar(buttonSprite, setFood.progress);

        if(actionSounds.Count > 0)
            SoundManager.PlaySound(actionSounds.RandomItem(), 1, false, animal.animalTransform);
    }

    protected override void UpdateState()
    {
        base.UpdateState();
    }
    
    protected override void OnActiveAbilityUpdate()
    {
        base.OnActiveAbilityUpdate();

        if ((activators.Count > 0) && (currentFood != null))
        {
            if (button != null)
                button.gameObject.SetActive(false);

            animal.animators.ForEach(animator => animator.SetBool("eating", true));

            // Each frame the food is offered eatTime scaled by frame time, e.g. 3.5 × 0.02 s =
            // 0.07, and returns the normalized share actually eaten; restores scale by that share,
            // so with healthRestore 50 a share of 0.02 adds 1 health.
            float normilizedAte = currentFood.Eat(this, eatTime * Time.deltaTime);
            if (normilizedAte > 0)
            {
                if (playerAbility)
                    UIController.Instance.ShowProgress(buttonSprite, currentFood.progress);

                if (health != null)
                    health.Value += normilizedAte * currentFood.healthRestore;
                if (satiety != null)
                {
                    float addSatiety = normilizedAte * currentFood.satietyRestore;
                    satiety.Value += addSatiety;
                }
                if (venom != null)
                    venom.Value += normilizedAte * currentFood.healthRestore;
            }
        }
        else
            animal.animators.ForEach(animator => animator.SetBool("eating", false));

        // The eat button shows only while something edible is in range and no meal is under way.
        if ((button != null) && (activators.Count > 0))
            button.gameObject.SetActive(currentFood == null);
    }
    
    public void Ate(Food food)
    {
        animal.animators.ForEach(animator => animator.SetBool("eating", false));
        AteFood?.Invoke(food);
    }
    
    void OnDestroyFood(Food food)
    {
        UncheckItem(food.gameObject);
    }

    public void CheckItem(GameObject item)
    {
        Food food = Food.Check(item);
        if (food != null)
        {
            Animal animal = item.GetComponent<Animal>();
            if (animal != null)
            {
                Health careHealth = animal.GetAbility<Health>();
                // A Food that is also an Animal counts only when it belongs to another side and
                // has no Health or Health at or below zero; living or same-side animals are
                // ignored.
                if (((careHealth != null) && (careHealth.Value > 0)) || (animal.side == this.animal.side))
                {
                    return;
                }
            }

            AddActivator(food);

            food.Destroyed += OnDestroyFood;
        }
    }

    public void UncheckItem(GameObject item)
    {
        Food food = item.GetComponent<Food>();
        if (food != null)
        {
            // RemoveActivator's result guards the unsubscribe and the EndEating event, so an item
            // that was never added, or is removed twice, changes nothing.
            if (RemoveActivator(food))
            {
                        food.Destroyed -= OnDestroyFood;
                        if (food == currentFood)
                        {
                            EndEating?.Invoke(currentFood);
                            currentFood = null;
                        }
            }
        }
    }
}
