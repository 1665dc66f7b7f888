/*
 * Load test for the thread manager: once a second, for as long as the component lives, it creates
 * 100 busy-loop jobs and, when useThreads is set, hands each to the ThreadsManager singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MyTools.Threads
{
	public class ThreadsTester : MonoBehaviour 
	{

		public bool useThreads = true;

		void Start()
		{
			StartCoroutine(CreateJobsCoroutine());
		}

		private IEnumerator CreateJobsCoroutine()
		{
			while(true)
			{
				List<TempJobClass> jobs = new List<TempJobClass>();
				for(int i =0 ; i<100;i++)
				{
					TempJobClass job = new TempJobClass();
					jobs.Add(job);
					if(useThreads)
						Singleton<ThreadsManager>.Instance.AddJob(job);
				}

				for(int i = 0; i< jobs.Count; i++)
				{
				}

				yield return new WaitForSeconds(1);
			}
			
		}

		public class TempJobClass : ThreadedJob
		{
			public int? iterator;
			 
			/// <summary>
			/// Passes null callbacks to the base, then adds the given ones, which default to null.
			/// </summary>
			public TempJobClass(System.Action<ThreadedJob> onFinishCallback = null, System.Action<ThreadedJob> onFailedCallback = null) : base(null, null)
			{
				AddFinishedCallback(onFinishCallback);
				AddFailedCallback(onFailedCallback);
			}

			protected override void ThreadFunction()
			{
				System.DateTime start = System.DateTime.UtcNow;

				// A million increments of a local, timed between start and end, to keep a worker
				// busy.
				for(int i = 0 ; i<1000000; i++)
				{
					int b = 0;
					b++;
				}

				System.DateTime end = System.DateTime.UtcNow;
			}

		}
	}
}
