using UnityEngine;

/// <summary>
/// Told by a trigger collider when an object enters (CheckItem) or leaves (UncheckItem) it.
/// </summary>
public interface IItemChecker
{
	void CheckItem(GameObject item);
	void UncheckItem(GameObject item);
}
