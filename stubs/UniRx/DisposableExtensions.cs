// Stand-in for UniRx.DisposableExtensions.AddTo(Component) (UniRx package): disposes when the component's GameObject is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public static class DisposableExtensions
	{
		public static T AddTo<T>(this T disposable, Component gameComponent) where T : IDisposable
		{
			if (gameComponent == null)
			{
				disposable.Dispose();
				return disposable;
			}
			var go = gameComponent.gameObject;
			var trigger = go.GetComponent<ObservableDestroyTrigger>();
			if (trigger == null)
				trigger = go.AddComponent<ObservableDestroyTrigger>();
			trigger.Add(disposable);
			return disposable;
		}
	}

	// Added to the object by AddTo; its OnDestroy disposes what was added.
	public class ObservableDestroyTrigger : MonoBehaviour
	{
		[NonSerialized] List<IDisposable> disposables = new List<IDisposable>();
		[NonSerialized] bool destroyed;

		public void Add(IDisposable disposable)
		{
			if (destroyed)
			{
				disposable.Dispose();
				return;
			}
			if (disposables == null)
				disposables = new List<IDisposable>();
			disposables.Add(disposable);
		}

		void OnDestroy()
		{
			destroyed = true;
			if (disposables == null)
				return;
			var list = disposables;
			disposables = null;
			foreach (var d in list)
				d.Dispose();
		}
	}
}
