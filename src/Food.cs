/*
 * Makes an object edible. Eaters call Eat with bite amounts that raise progress toward 1. Reaching
 * 1 reports the meal to the eater and, unless the food is infinite, removes the Food component and
 * hands the object to DestroyManager. Awake fills in a missing size and gathers the colliders that
 * SetTrigger later toggles, and Destroyed fires when the component is destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Food : MonoBehaviour
{
    public event Action<Food> Destroyed;

    public Transform grabPosition;
    public float size = 3.5f;
    public float healthRestore = 15f;
    public float satietyRestore = 15f;

    public bool infinite;
    public float progress;

    public bool isSpecial;
    public bool needToDestroyParent = false;

    public bool useDestroyWithEffect = true;

    public List<Collider> colliders;

    public static Food Check(GameObject target)
    {
        if (target == null)
        {
            return null;
        }
        // Looks on the object itself first, then up its parents.
        return target.GetComponent<Food>() ?? target.GetComponentInParent<Food>();
    }

    void Awake()
    {
        Animal animal = GetComponent<Animal>();
        // Forces the component on when no Animal shares the object.
        if (!animal && !enabled)
        {
            enabled = true;
            Debug.Log("Food status was not \"enabled\", changed");
        }

        // A size of 0 means automatic: the diagonals of all child renderer bounds are summed.
        if (size == 0)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (var rend in renderers)
            {
                size += rend.bounds.size.magnitude;
            }
        }

        colliders = new List<Collider>(GetComponentsInChildren<Collider>());
        for (int i = 0; i < colliders.Count; i++)
        {
            // Drops triggers but never the last collider; with two triggers, only the second one
            // stays.
            if (colliders[i].isTrigger && colliders.Count > 1)
            {
                colliders.RemoveAt(i);
                i--;
            }
        }
    }

    public float Eat(EatAbility target, float damage)
    {
        // Returns the progress this bite actually added, capped at 1. From 0.8 with damage 0.5,
        // progress becomes 1.3 and 0.2 is returned.
        var lastProgress = progress < 1 ? progress : 1f;
        if (progress < 1)
        {
            progress += damage;
            if (progress >= 1)
            {
                target.Ate(this);
                if (!infinite)
                {
                    Destroy(this);
                    var animal = GetComponent<Animal>();
                    if (animal != null)
                        animal.enabled = false;
                    DestroyManager.Destroy(gameObject, 0, false, useDestroyWithEffect);
                    // With needToDestroyParent, the parent is destroyed too, but only when this is
                    // its sole child; without it, the object is detached from its parent.
                    if (needToDestroyParent)
                    {
                        if (transform.parent.childCount == 1)
                            DestroyManager.Destroy(transform.parent.gameObject, 0, false, true);
                    }
                    else
                    {
                        transform.SetParent(null);
                    }
                }
                else
                {
                    // Infinite food starts over and can be eaten again; this bite added what
                    // took it to 1.
                    progress = 0;
                    return 1f - lastProgress;
                }
            }
        }
        var current = progress < 1 ? progress : 1f;
        return current - lastProgress;
    }

    public void SetTrigger(bool isTrigger)
    {
        foreach (var c in colliders)
        {
            // CharacterControllers keep their own trigger setting.
            if (c != null && !(c is CharacterController))
                c.isTrigger = isTrigger;
        }
    }

    void OnDestroy()
    {
        if (Destroyed != null)
        {
            Destroyed(this);
        }
    }
}
