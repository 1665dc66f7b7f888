using UnityEngine;

/// <summary>
/// Base for managers that exist once. Instance is the first live object of type T, found on first
/// use and found again after it is destroyed; subclasses may set it themselves.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<T>();
			return instance;
		}
		protected set
		{
			instance = value;
		}
	}
}
