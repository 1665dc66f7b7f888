using System;
using System.Threading;
using UnityEngine;

namespace MyTools.Threads
{
	/// <summary>
	/// Work done by ThreadFunction on a worker thread. The owner polls IsDone or CheckStatus; the
	/// finished or failed callbacks fire once, from CheckStatus, on the thread that calls it.
	/// </summary>
	public abstract class ThreadedJob
	{
		readonly object handle = new object();
		Thread thread;
		bool isDone;
		bool failed;
		bool aborted;
		bool callbacksFired;
		Action<ThreadedJob> finishedCallbacks;
		Action<ThreadedJob> failedCallbacks;

		protected ThreadedJob(Action<ThreadedJob> onFinished, Action<ThreadedJob> onFailed)
		{
			AddFinishedCallback(onFinished);
			AddFailedCallback(onFailed);
		}

		public bool IsDone
		{
			get { lock (handle) return isDone; }
		}

		public void AddFinishedCallback(Action<ThreadedJob> callback)
		{
			if (callback == null) return;
			lock (handle) finishedCallbacks += callback;
		}

		public void AddFailedCallback(Action<ThreadedJob> callback)
		{
			if (callback == null) return;
			lock (handle) failedCallbacks += callback;
		}

		/// <summary>
		/// Adds the callbacks and runs ThreadFunction on a new thread. A background thread doesn't
		/// keep the program alive at exit. An aborted job is not run.
		/// </summary>
		public void Start(Action<ThreadedJob> onFinished = null, Action<ThreadedJob> onFailed = null, bool isBackground = true)
		{
			AddFinishedCallback(onFinished);
			AddFailedCallback(onFailed);
			lock (handle)
			{
				if (aborted || thread != null) return;
				thread = new Thread(Run) { IsBackground = isBackground };
			}
			thread.Start();
		}

		void Run()
		{
			bool ok = true;
			try
			{
				ThreadFunction();
			}
			catch (Exception e)
			{
				ok = false;
				Debug.LogError(e);
			}
			lock (handle)
			{
				if (aborted) return;
				failed = !ok;
				isDone = true;
			}
		}

		protected virtual void ThreadFunction()
		{
		}

		/// <summary>
		/// Returns true once the job is over, and the first time fires the finished callbacks (or
		/// the failed ones when ThreadFunction threw or the job was aborted).
		/// </summary>
		public bool CheckStatus()
		{
			Action<ThreadedJob> callbacks;
			lock (handle)
			{
				if (!isDone) return false;
				if (callbacksFired) return true;
				callbacksFired = true;
				callbacks = failed ? failedCallbacks : finishedCallbacks;
			}
			callbacks?.Invoke(this);
			return true;
		}

		/// <summary>
		/// A running thread can't be stopped from outside, so its result is dropped instead: the
		/// job is done and counts as failed at once.
		/// </summary>
		public void Abort()
		{
			lock (handle)
			{
				aborted = true;
				failed = true;
				isDone = true;
			}
		}
	}
}
