// Stand-in for UniRx.Observable.AsObservable (UniRx package), on System.Reactive.
using System;

namespace UniRx
{
	public static class Observable
	{
		// Hides the source's identity; the result has its own Subscribe(Action<T>).
		public static SubscribableObservable<T> AsObservable<T>(this IObservable<T> source)
		{
			return new SubscribableObservable<T>(source);
		}
	}

	// An IObservable<T> with Subscribe(Action<T>) as an instance method: System.Reactive's
	// System.ObservableExtensions.Subscribe has the same signature as UniRx's, so in a file with
	// both `using System;` and `using UniRx;` the extension call would be ambiguous.
	public class SubscribableObservable<T> : IObservable<T>
	{
		readonly IObservable<T> source;

		public SubscribableObservable(IObservable<T> source)
		{
			this.source = source;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return source.Subscribe(observer);
		}

		public IDisposable Subscribe(Action<T> onNext)
		{
			return source.Subscribe(System.Reactive.Observer.Create(onNext));
		}
	}
}
