/*
 * Lets an animal pick up a Food that fits its size, hold it at the mouth transform and put it down
 * again. Act toggles between Grab and release; while something is held, OnFixedUpdate snaps it to
 * the mouth each physics step and every ability in abilitiesToDeactivate carries this ability as a
 * deactivator. Candidate foods come from the trigger through CheckItem, and their Destroyed events
 * route back into UncheckItem; subscribedFoods records those subscriptions so OnDestroy can undo
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Image = UnityEngine.UI.Image;

[Prefix("Перенос", "Grab. Использует даммик 'рот', осторожно!")]
public class GrabAbility : ActiveAbility, IItemChecker, IFixedUpdatable
{
    private List<Food> subscribedFoods = new List<Food>();

    [Header("Grab")]
    public PlayerTriggerCollider triggerCollider;
    public LayerMask releaseRaycastMask;
    [ColorBackground(ColorBackground.ColorType.ModelDependent)]
    public Transform mouth;

    public Food foodInMouth;
    Rigidbody foodRigidbody;
    bool foodWasTrigger;

    public Image buttonImage;
    public Sprite grabSprite;
    public Sprite releaseSprite;

    public List<Ability> abilitiesToDeactivate;

    public System.Action<Food> Grabbed;
    public System.Action<Food> Release;

    public override void AbilityStart()
    {
        base.AbilityStart();

        triggerCollider.itemCheckers.Add(this);
        if (mouth == null)
            mouth = animal.animators[0].GetComponentsInChildren<Transform>().First(tr=>tr.name.Equals("#mouth")).transform;
    }

    void OnDestroy()
    {
        foreach (Food food in subscribedFoods)
        {
            food.Destroyed -= OnDestroyFood;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.EnableFixedUpdates();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.DisableFixedUpdates();
    }

    public override void Act()
    {
        base.Act();

        if (foodInMouth == null)
        {
            Grab(activators.LastItem() as Food);

            if(playerAbility)
                buttonImage.sprite = releaseSprite;

        }
        else
        {
            if(playerAbility)
                buttonImage.sprite = grabSprite;
            RaycastHit raycastHit;
            Ray ray = new Ray(mouth.position, Vector3.down);
            // The food is dropped onto the first surface in releaseRaycastMask within 5 units
            // below the mouth; with no hit it is left where it hangs when unparented.
            if(Physics.Raycast(ray, out raycastHit, 5, releaseRaycastMask))
            {
                foodInMouth.transform.position = raycastHit.point;
                foodInMouth.transform.eulerAngles = foodInMouth.transform.eulerAngles.Y();
            }
            Release?.Invoke(foodInMouth);
            foodInMouth.transform.parent = null;
            foodInMouth.SetTrigger(foodWasTrigger);

            foreach (Ability ability in abilitiesToDeactivate)
                ability.RemoveDeactivator(this);
            foodInMouth = null;
        }
    }

    public void Grab(Food food)
    {
        foodInMouth = food;
        if(playerAbility)
            GamePrefabs.Instance.Remove(foodInMouth.gameObject);
        DestroyManager.Cancel(foodInMouth.gameObject);
        Grabbed?.Invoke(foodInMouth);
        foreach (Ability ability in abilitiesToDeactivate)
            ability.AddDeactivator(this);

        if (foodInMouth.grabPosition != null)
            foodInMouth.transform.Set(mouth, foodInMouth.grabPosition);
        else
            foodInMouth.transform.Set(mouth);

        // Turned into a trigger so it cannot collide with the carrier; release gives it back what
        // it was.
        foodWasTrigger = foodInMouth.colliders.Exists(c => c != null && c.isTrigger);
        foodInMouth.SetTrigger(true);
    }

    void IFixedUpdatable.OnFixedUpdate()
    {
        // Releasing the deactivators every tick while empty also covers a food that disappeared
        // without going through Act.
        if (foodInMouth == null)
        {
            foreach (Ability ability in abilitiesToDeactivate)
                ability.RemoveDeactivator(this);
        }
        else
        {
            // Re-snapping every physics step keeps the held food on the mouth as the animal moves.
            if (foodInMouth.grabPosition != null)
                foodInMouth.transform.Set(mouth, foodInMouth.grabPosition);
            else
                foodInMouth.transform.Set(mouth);
        }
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
            Animal animalGot = item.GetComponent<Animal>();
            if (animalGot != null)
            {
                Health careHealth = animalGot.GetAbility<Health>();
                // Same filter as eating: an animal counts as food only if it is of another side
                // and has no Health or Health at zero or below.
                if (((careHealth != null) && (careHealth.Value > 0)) || (animalGot.side == this.animal.side))
                {
                    return;
                }
            }
            // Only foods no larger than the animal's size scaled by its Z scale can be grabbed:
            // size 2 at scale 1.5 allows food up to 3.
            if (food.size <= animal.size * animal.animalTransform.localScale.z)
            {
                AddActivator(food);
                subscribedFoods.Add(food);
                food.Destroyed += OnDestroyFood;
            }
        }
    }

    public void UncheckItem(GameObject item)
    {
        Food food = item.GetComponent<Food>();
        if (food != null)
        {
            if (RemoveActivator(food))
            {
                food.Destroyed -= OnDestroyFood;
                subscribedFoods.Remove(food);
                // The button sprite goes back to grab for any tracked food that leaves range.
                if (playerAbility && buttonImage != null)
                    buttonImage.sprite = grabSprite;
                // Losing the held food clears foodInMouth, and the block below then frees the
                // deactivated abilities.
                if (food == foodInMouth)
                    foodInMouth = null;
            }
        }

        if (foodInMouth == null)
        {
            foreach (Ability ability in abilitiesToDeactivate)
                ability.RemoveDeactivator(this);
        }
    }
}
