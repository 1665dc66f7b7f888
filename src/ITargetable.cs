using UnityEngine;

/// <summary>
/// Something with places to show on the map, like an explore task.
/// </summary>
public interface ITargetable
{
	Transform[] GetTargets();
}
