// Stand-in for UniRx.Triggers.ObservableTriggerExtensions.OnTriggerEnterAsObservable (UniRx package): fed by the engine's OnTriggerEnter message.
using System;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx.Triggers
{
	public static class ObservableTriggerExtensions
	{
		public static SubscribableObservable<Collider> OnTriggerEnterAsObservable(this Component component)
		{
			if (component == null)
				return new SubscribableObservable<Collider>(System.Reactive.Linq.Observable.Empty<Collider>());
			var go = component.gameObject;
			var trigger = go.GetComponent<ObservableTriggerTrigger>();
			if (trigger == null)
				trigger = go.AddComponent<ObservableTriggerTrigger>();
			return trigger.OnTriggerEnterAsObservable();
		}
	}

	// Added to the object; the engine's SendMessage("OnTriggerEnter", other) reaches it.
	public class ObservableTriggerTrigger : MonoBehaviour
	{
		[NonSerialized] Subject<Collider> onTriggerEnter;

		void OnTriggerEnter(Collider other)
		{
			onTriggerEnter?.OnNext(other);
		}

		public SubscribableObservable<Collider> OnTriggerEnterAsObservable()
		{
			if (onTriggerEnter == null)
				onTriggerEnter = new Subject<Collider>();
			return new SubscribableObservable<Collider>(onTriggerEnter);
		}

		void OnDestroy()
		{
			onTriggerEnter?.OnCompleted();
		}
	}
}
