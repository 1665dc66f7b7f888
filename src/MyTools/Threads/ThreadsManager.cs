/*
 * Runs queued ThreadedJob objects with at most maxThreads running at once, driven by a coroutine
 * on one persistent singleton. AddJob may be called from any thread and only appends to jobsQueue
 * under a lock. Each frame, MainCoroutine starts queued jobs into free slots of currentThreads,
 * then polls the running ones. When a job reports completion through OnJobFinished, its slot is
 * handed straight to the next queued job, or the slot is freed if the queue is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MyTools.Threads
{
    public class ThreadsManager : Singleton<ThreadsManager>
    {
        [SerializeField]
        private int maxThreads = 2;
        public int currentThreadsCount = 0;
        public int currentJobsCount = 0;
        Queue<ThreadedJob> jobsQueue = new Queue<ThreadedJob> ();
        List<ThreadedJob> currentThreads = new List<ThreadedJob> ();
        Coroutine mainCoroutine;

        /// <summary>
        /// Null jobs are dropped. A queue longer than 100 only logs an error; the job is still
        /// queued.
        /// </summary>
        public void AddJob (ThreadedJob job)
        {
            if (null == job)
                return;
            lock (jobsQueue)
            {
                jobsQueue.Enqueue(job);
            }
            if (jobsQueue.Count > 100)
            {
                Debug.LogError("Jobs overpack");
            }
        }

        void Awake ()
        {
            // Extra copies destroy themselves, so only the registered instance runs the loop and
            // survives scene loads.
            if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad (gameObject);
            mainCoroutine = StartCoroutine (MainCoroutine ());
        }

        void CreateThread ()
        {
            // Fills free slots until maxThreads are running or the queue is empty. For example,
            // with maxThreads 2, one job running and three queued, one job is started.
            while (currentThreads.Count < maxThreads && jobsQueue.Count > 0)
            {
                ThreadedJob job;
                lock(jobsQueue)
                {
                    job = jobsQueue.Dequeue ();
                }
                lock(currentThreads)
                {
                    currentThreads.Add (job);
                }
                if (null != job)
                {
                    // OnJobFinished is passed as both callbacks, so every way a job can end goes
                    // through slot reuse.
                    job.Start (OnJobFinished, OnJobFinished, false);
                }
            }
        }

        void CheckThreads ()
        {
            // Backwards, so a job removed here or by OnJobFinished doesn't make the loop skip the next.
            for (int j = currentThreads.Count - 1; j >= 0; j--) {
                var thread = currentThreads [j];
                // A job whose CheckStatus returns true is dropped from its slot.
                if (thread.CheckStatus ()) {
                    lock(currentThreads)
                    {
                        currentThreads.Remove (thread);
                    }                    
                }
            }
        }

        IEnumerator MainCoroutine ()
        {
            while(true)
            {
                CreateThread ();
                CheckThreads ();
                yield return null;
            }
        }

        private void OnJobFinished(ThreadedJob currentJob)
        {
            // The finished job's index is looked up first so the next queued job can take over
            // that same slot, which keeps currentThreads no longer than maxThreads.
            var threadIndex = currentThreads.IndexOf (currentJob);
            if (jobsQueue.Count > 0)
            {
                lock(jobsQueue)
                {
                    currentJob = jobsQueue.Dequeue ();
                }
                lock(currentThreads)
                {
                    currentThreads [threadIndex] = currentJob;
                }
                if (null != currentJob)
                {
                    currentJob.Start (OnJobFinished, OnJobFinished, true);
                }                
            }
            else
            {
                lock(currentThreads)
                {
                    currentThreads.RemoveAt (threadIndex);
                }
            }
        }
    }
}
