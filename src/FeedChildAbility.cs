/*
 * Feeds a parent animal's children with the food held by GrabAbility and makes them grow up after
 * a set number of feedings. Children with an active ChildAbility in the trigger become activators;
 * once MakeChildAbility reports a birth, the first child's satiety drives a progress display.
 */
using UnityEngine;

[RequiredAbility(typeof(GrabAbility), typeof(ParentAbility), typeof(MakeChildAbility))]
[Prefix("Кормление")]
public class FeedChildAbility : ActiveAbility, IItemChecker
{
    public int needToFeedTimes = 3;

    public PlayerTriggerCollider trigger;
    public Sprite feedIcon;

    public int feedTimes;

    public System.Action<FeedChildAbility> Feed;

    bool showProgress = false;

    Satiety childSatiety;

    GrabAbility grabAbility;
    ParentAbility parentAbility;

    public override void AbilityStart()
    {
        base.AbilityStart();

        grabAbility = GetAbility<GrabAbility>();
        parentAbility = GetAbility<ParentAbility>();

        GetAbility<MakeChildAbility>().Done += OnChildsBorn;

        trigger.itemCheckers.Add(this);
    }

    protected override void OnActiveAbilityUpdate()
    {
        base.OnActiveAbilityUpdate();

        if (childSatiety != null && childSatiety.active)
        {
            // Shows satiety as a fraction of its maximum, e.g. 30 of 120 gives 0.25.
            UIController.Instance.ShowProgress(feedIcon, childSatiety.Value / childSatiety.maxValue);
        }
    }

    private void OnChildsBorn()
    {
        childSatiety = parentAbility.childs[0].GetAbility<Satiety>();
    }

    public void Fed()
    {
        // With nothing in the mouth there is nothing to feed.
        if (grabAbility.foodInMouth == null) return;
        feedTimes++;

        foreach (ChildAbility childAbility in parentAbility.childs)
        {
            childAbility.GetAbility<Satiety>().Value += Mathf.Infinity;
            Destroy(grabAbility.foodInMouth.gameObject);
        }

        // With needToFeedTimes 3, the third successful feeding resets the counter to 0 and grows
        // all children.
        if (feedTimes >= needToFeedTimes)
        {
            feedTimes = 0;
            AllGrowUp();
        }
    }

    void AllGrowUp()
    {
        parentAbility.GrowChilds();
    }

    public void CheckItem(GameObject item)
    {
        Animal animal = item.GetComponent<Animal>();
        if (animal != null)
        {
            ChildAbility childAbility = animal.GetAbility<ChildAbility>();
            // The child's GameObject itself is the activator, which is what UncheckItem removes.
            if ((childAbility != null) && childAbility.active)
                AddActivator(item);
        }
    }

    public void UncheckItem(GameObject item)
    {
        RemoveActivator(item);
    }
}
