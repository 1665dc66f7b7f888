using UnityEngine;

/// <summary>
/// Base for managers that exist once. Instance is the first live object of type T, found on first
/// use (also when it has switched itself off, as MissionManager does in the angry animal mode) and
/// found again after it is destroyed; subclasses may set it themselves.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<T>(true);
			return instance;
		}
		protected set
		{
			instance = value;
		}
	}
}
