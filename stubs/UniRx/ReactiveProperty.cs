// Stand-in for UniRx.ReactiveProperty<T> and its serialisable Int/String/Vector3 forms (UniRx package), on System.Reactive.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx
{
	// The value lives in a serialised field, so JsonUtility and Instantiate copy it; the subject
	// is not serialised and is made on first use. Subscribe sends the current value at once,
	// then every change (setting an equal value sends nothing).
	[Serializable]
	public class ReactiveProperty<T> : IObservable<T>
	{
		[SerializeField] T value;
		[NonSerialized] Subject<T> changes;

		public ReactiveProperty() { }

		public T Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value))
					return;
				this.value = value;
				changes?.OnNext(value);
			}
		}

		// A property always holds a value (the default one until set), as in UniRx.
		public bool HasValue => true;

		public IDisposable Subscribe(IObserver<T> observer)
		{
			observer.OnNext(value);
			if (changes == null)
				changes = new Subject<T>();
			return changes.Subscribe(observer);
		}

		// An instance method, so `using System; using UniRx;` callers don't meet two Subscribe extensions.
		public IDisposable Subscribe(Action<T> onNext)
		{
			return Subscribe(System.Reactive.Observer.Create(onNext));
		}

		public override string ToString()
		{
			return value == null ? "(null)" : value.ToString();
		}
	}

	[Serializable]
	public class IntReactiveProperty : ReactiveProperty<int>
	{
		public IntReactiveProperty() { }
	}

	[Serializable]
	public class StringReactiveProperty : ReactiveProperty<string>
	{
		public StringReactiveProperty() { }
	}

	[Serializable]
	public class Vector3ReactiveProperty : ReactiveProperty<Vector3>
	{
		public Vector3ReactiveProperty() { }
	}
}
