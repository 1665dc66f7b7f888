/*
 * Provides a lazily created singleton that persists across scenes and drives registered objects
 * each frame with a scalable clock. Objects register through static Add and Remove methods into
 * three lists, which are walked in Unity's Update, FixedUpdate and LateUpdate. After its list,
 * each phase invokes the matching delegate callback, if one is set. DeltaTime and Time multiply
 * Unity's values by TimeScale.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TimeManager : MonoBehaviour
{
	private static TimeManager instance;
	public static TimeManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<TimeManager>();
			}
			// If neither the field nor a scene search finds one, a new object is created;
			// AddComponent runs Awake at once, which assigns instance before the return.
			if (instance == null)
			{
				GameObject timeManager = new GameObject("TimeManager");
				timeManager.AddComponent<TimeManager>();
			}
			return instance;
		}
	}
	private static event Action UpdateCallback;

	public static event Action LateUpdateCallback;
	public static void AddUpdateCallback(Action action, bool allowDoubling = false)
	{
		if (Instance != null)
		{
			// Unless doubling is allowed, an action already subscribed is skipped, so repeated
			// calls register it once.
			if (!allowDoubling && UpdateCallback != null && UpdateCallback.GetInvocationList().Contains(action))
				return;
			UpdateCallback += action;
		}
	}
	public static void RemoveUpdateCallback(Action action)
	{
		if (Instance != null)
		{
			UpdateCallback -= action;
		}
	}
	private List<IUpdatable> updatables = new List<IUpdatable>();
	private List<IFixedUpdatable> fixedUpdatables = new List<IFixedUpdatable>();
	private List<ILateUpdatable> lateUpdatables = new List<ILateUpdatable>();
	/// <summary>
	/// Starts at 0 until TimeScale is set, so Time and DeltaTime read 0 before then.
	/// </summary>
	private float timeScale;
	private float deltaTime = 0;
	public static float Time
	{
		get
		{
			return UnityEngine.Time.time * TimeScale;
		}
	}
	public static float TimeScale
	{
		get
		{
			return Instance.timeScale;
		}
		set
		{
			Instance.timeScale = value;
		}
	}
	public static float DeltaTime
	{
		get
		{
			return Instance.deltaTime * Instance.timeScale;
		}
	}
	private void Awake()
	{
		// A second TimeManager destroys its own GameObject, so the first one stays the singleton.
		if (instance != null)
		{
			if (instance != this)
			{
				Destroy(gameObject);
				return;
			}
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		deltaTime = UnityEngine.Time.deltaTime;
		// An exception is logged and i moves past the failing item, and the for loop resumes
		// there; with three items where item 1 throws, items 0 and 2 still run.
		int i = 0;
		while (i < updatables.Count)
		{
			try
			{
				for (; i < updatables.Count; i++)
				{
					updatables[i].OnUpdate();
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				i++;
			}
		}
		if (UpdateCallback != null)
			UpdateCallback();
	}
	private void FixedUpdate()
	{
		// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep.
		deltaTime = UnityEngine.Time.deltaTime;
		int i = 0;
		while (i < fixedUpdatables.Count)
		{
			try
			{
				for (; i < fixedUpdatables.Count; i++)
				{
					fixedUpdatables[i].OnFixedUpdate();
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				i++;
			}
		}
	}
	private void LateUpdate()
	{
		deltaTime = UnityEngine.Time.deltaTime;
		int i = 0;
		while (i < lateUpdatables.Count)
		{
			try
			{
				for (; i < lateUpdatables.Count; i++)
				{
					lateUpdatables[i].OnLateUpdate();
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				i++;
			}
		}
		if (LateUpdateCallback != null)
			LateUpdateCallback();
	}
	#region Updatables
	/// <summary>
	/// Add IUpdatable script to callback list
	/// </summary>
	public static void AddUpdatable(IUpdatable updatable, bool allowDoubling = false)
	{
		if (allowDoubling || !Instance.updatables.Contains(updatable))
			Instance.updatables.Add(updatable);
	}
	public static void RemoveUpdatable(IUpdatable updatable)
	{
		Instance.updatables.Remove(updatable);
	}
	public static void AddFixedUpdatable(IFixedUpdatable updatable, bool allowDoubling = false)
	{
		if (allowDoubling || !Instance.fixedUpdatables.Contains(updatable))
			Instance.fixedUpdatables.Add(updatable);
	}
	public static void RemoveFixedUpdatable(IFixedUpdatable updatable)
	{
		Instance.fixedUpdatables.Remove(updatable);
	}
	public static void AddLateUpdatable(ILateUpdatable updatable)
	{
		// Unlike the other Add methods, this has no duplicate check; adding an object twice calls
		// OnLateUpdate twice per frame.
		Instance.lateUpdatables.Add(updatable);
	}
	public static void RemoveLateUpdatable(ILateUpdatable updatable)
	{
		Instance.lateUpdatables.Remove(updatable);
	}
	#endregion
}
