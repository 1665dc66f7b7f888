using System;

/// <summary>
/// An object the SaveManager keeps on disk; it calls the listener whenever it needs saving again.
/// </summary>
public interface ISavable
{
	void SetNeedToSaveListener(Action<UnityEngine.Object> callback);
}
