/*
 * Routes parameterless notifications by string name. Listeners register under a name, and
 * triggering that name invokes every listener added to it. One lazily created shared instance
 * holds the name-to-UnityEvent map that all three static methods use.
 */
using UnityEngine.Events;
using System.Collections.Generic;

public class EventBus
{
	private readonly Dictionary<string, UnityEvent> eventDictionary;

	public static EventBus instance;

	private EventBus()
	{
		eventDictionary = new Dictionary<string, UnityEvent>();
	}

	public static EventBus Instance
	{
		get
		{
			return instance ?? (instance = new EventBus());
		}
	}

	public static void AddEventListener(string eventName, UnityAction listener)
	{
		UnityEvent unityEvent = null;
		// The first listener for a name creates its UnityEvent; later listeners join it.
		if (Instance.eventDictionary.TryGetValue(eventName, out unityEvent))
		{
			unityEvent.AddListener(listener);
		}
		else
		{
			unityEvent = new UnityEvent();
			unityEvent.AddListener(listener);
			Instance.eventDictionary.Add(eventName, unityEvent);
		}
	}

	public static void RemoveEventListener(string eventName, UnityAction listener)
	{
		UnityEvent unityEvent = null;
		if (Instance.eventDictionary.TryGetValue(eventName, out unityEvent))
		{
			unityEvent.RemoveListener(listener);
		}
	}

	public static void TriggerEvent(string eventName)
	{
		UnityEvent unityEvent = null;
		// An unknown name does nothing, so a trigger raised before any listener registers is lost.
		if (Instance.eventDictionary.TryGetValue(eventName, out unityEvent))
		{
			unityEvent.Invoke();
		}
	}
}
