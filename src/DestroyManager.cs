using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Destroys objects after a delay in game time. A refreshable timer starts over on RefreshTimer
/// (food being eaten stays); Cancel drops a pending timer (food picked up). With the effect the
/// object shrinks away before it is destroyed.
/// </summary>
public class DestroyManager : MonoBehaviour
{
	class Timer
	{
		public GameObject target;
		public float delay;
		public float destroyTime;
		public bool refreshable;
		public bool withEffect;
	}

	static DestroyManager instance;

	public float effectDuration = 1f;

	readonly List<Timer> timers = new List<Timer>();

	static DestroyManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<DestroyManager>();
				if (instance == null)
					instance = new GameObject("DestroyManager").AddComponent<DestroyManager>();
			}
			return instance;
		}
	}

	/// <summary>
	/// A new call for the same object replaces its pending timer.
	/// </summary>
	public static void Destroy(GameObject target, float delay, bool refreshable, bool withEffect)
	{
		if (target == null) return;
		Cancel(target);
		Instance.timers.Add(new Timer
		{
			target = target,
			delay = delay,
			destroyTime = Time.time + delay,
			refreshable = refreshable,
			withEffect = withEffect
		});
	}

	public static void Cancel(GameObject target)
	{
		if (instance == null) return;
		instance.timers.RemoveAll(t => t.target == target);
	}

	public static void RefreshTimer(GameObject target)
	{
		if (instance == null) return;
		foreach (var timer in instance.timers)
		{
			if (timer.target == target && timer.refreshable)
				timer.destroyTime = Time.time + timer.delay;
		}
	}

	void Update()
	{
		for (int i = timers.Count - 1; i >= 0; i--)
		{
			var timer = timers[i];
			// Objects destroyed elsewhere read as null and are dropped.
			if (timer.target == null)
			{
				timers.RemoveAt(i);
				continue;
			}
			if (Time.time < timer.destroyTime) continue;

			timers.RemoveAt(i);
			if (timer.withEffect)
				StartCoroutine(ShrinkAndDestroy(timer.target));
			else
				Object.Destroy(timer.target);
		}
	}

	IEnumerator ShrinkAndDestroy(GameObject target)
	{
		var t = target.transform;
		Vector3 startScale = t.localScale;
		float time = 0;
		while (time < effectDuration && target != null)
		{
			t.localScale = startScale * (1 - time / effectDuration);
			time += Time.deltaTime;
			yield return null;
		}
		if (target != null)
			Object.Destroy(target);
	}
}
