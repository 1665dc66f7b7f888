/*
 * Keeps a list of GameObjects currently inside this trigger and forwards every enter and exit to
 * each registered IItemChecker.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerTriggerCollider : MonoBehaviour
{
    public List<GameObject> collidedObjects;
    [SerializeField] public List<IItemChecker> itemCheckers;

    void Awake()
    {
        if (itemCheckers == null)
        {
            // Ensures the trigger callbacks never loop over a null list.
            itemCheckers = new List<IItemChecker>();
        }
    }

    public void OnTriggerEnter(Collider col)
    {
        // Skipping duplicates keeps one entry per object, so a single Remove on exit clears it.
        // Checkers are still notified on every enter.
        if (!collidedObjects.Contains(col.gameObject))
            collidedObjects.Add(col.gameObject);
        for (int i = 0; i < itemCheckers.Count; i++)
        {
            itemCheckers[i].CheckItem(col.gameObject);
        }
    }

    public void OnTriggerExit(Collider col)
    {
        collidedObjects.Remove(col.gameObject);
        for (int i = 0; i < itemCheckers.Count; i++)
        {
            itemCheckers[i].UncheckItem(col.gameObject);
        }
    }
}
