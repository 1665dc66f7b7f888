// Stand-in for UnityEngine.Events.UnityEvent and UnityEvent<T0> (engine): runtime listeners only (no persistent, inspector-set ones).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		// Copied by Instantiate like Unity's inspector-set listeners (the host wires those with AddListener);
		// a listener bound to an object of the copied hierarchy is bound to its copy.
		readonly List<Delegate> calls = new List<Delegate>();

		protected void Add(Delegate call) => calls.Add(call);
		protected void Remove(Delegate call) => calls.RemoveAll(c => c.Equals(call));

		// Listeners added or removed during Invoke take effect from the next Invoke.
		protected Delegate[] Calls() => calls.ToArray();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);

		public void Invoke()
		{
			foreach (UnityAction call in Calls())
				call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in Calls())
				call(arg0);
		}
	}
}
