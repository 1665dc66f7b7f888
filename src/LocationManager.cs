/*
 * Streams scenery pieces in and out around the player. At startup it walks the configured
 * containers and records each object with a renderer or collider, along with its world bounds, as
 * a LocationItem. While a game scene is loaded, Update alternates two steps. A CheckJob, run on a
 * worker through ThreadsManager, sorts items into spawn and destroy lists by whether they meet a
 * box around the player. A coroutine then instantiates copies under a persistent container within
 * a per-frame budget and destroys copies that have left the box. Copies are removed when a
 * non-game scene loads, and ForceLoadBounds loads a given box at once.
 */
using System;
using MyTools.Threads;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class LocationManager: MonoBehaviour
{
	public class LocationItem
	{
		public GameObject gameObject;
		public Bounds     bounds;
		public GameObject spawnedGameObject;
		public bool       spawned;

	}

	/// <summary>
	/// An unspawned item meeting the box is queued to spawn and a spawned one outside it is queued
	/// to destroy; items already in the right state are left alone. It writes into the lists it was
	/// handed, which are the manager's own.
	/// </summary>
	public class CheckJob: ThreadedJob
	{
		public System.Collections.Generic.List<LocationItem> locationItems;
		public System.Collections.Generic.List<LocationItem> itemsToSpawn;
		public System.Collections.Generic.List<LocationItem> itemsToDestroy;
		public Bounds                                        targetBounds;

		public CheckJob() : base(null, null)
		{
		}

		#region Overrides of ThreadedJob

		protected override void ThreadFunction()
		{
			CheckItems();
		}

		#endregion

		public void CheckItems()
		{
			foreach (LocationItem locationItem in locationItems)
			{
				if (!locationItem.spawned)
				{
					if (targetBounds.Intersects(locationItem.bounds))
					{
						itemsToSpawn.Add(locationItem);
					}
				}
				else
				{
					if (!targetBounds.Intersects(locationItem.bounds))
					{
						itemsToDestroy.Add(locationItem);
					}
				}
			}
		}
	}

	static LocationManager instance;

	public System.Collections.Generic.List<LocationItem> locationItems = new System.Collections.Generic.List<LocationItem>();

	public System.Collections.Generic.List<GameObject> locationContainers;

	public System.Collections.Generic.List<GameObject> highLoadLocationContainers;

	public int maxSpawnCountPerFrame = 5;
	public int maxMilliseconds = 1;


	public  Transform targetTransform;
	private Transform containerTransform;

	private CheckJob jobThread;

	private CheckJob forceLoadThread;

	private System.Collections.Generic.List<LocationItem> itemsToSpawn = new System.Collections.Generic.List<LocationItem>();
	private System.Collections.Generic.List<LocationItem> itemsToDestroy = new System.Collections.Generic.List<LocationItem>();

	private Coroutine manageObjectsCoroutine;

	private float cameraClippingPlane;

	private Bounds currentBounds;

	[SerializeField] private int minMemorySizeForHighLoad;

	public static LocationManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (LocationManager) FindObjectOfType(typeof(LocationManager));
			}
			return instance;
		}
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);

		SceneManager.sceneLoaded += OnSceneLoaded;

		containerTransform = new GameObject("Location").transform;

		DontDestroyOnLoad(containerTransform.gameObject);

		// systemMemorySize is in megabytes, so the extra containers are added only above that many
		// megabytes.
		if (SystemInfo.systemMemorySize > minMemorySizeForHighLoad)
		{
			locationContainers.AddRange(highLoadLocationContainers);
		}

		int count = locationContainers.Count;
		var containers = new System.Collections.Generic.List<Transform>();

		for (int i = 0; i < count; i++)
		{
			var container = locationContainers[i].transform;
			containers.Add(container);
		}

		Transform currentContainer = null;
		// This is a depth-first walk that uses the list as a stack. A container's children that
		// carry a renderer or collider become items and are not searched further; the other
		// children are pushed to be searched in turn.
		while (containers.Count > 0)
		{
			var lastIndex = containers.Count - 1;
			currentContainer = containers[lastIndex];
			containers.RemoveAt(lastIndex);
			containers.AddRange(FindItems(currentContainer));
		}
	}

	private void OnSceneLoaded(Scene arg0, LoadSceneMode arg1)
	{
		if (SceneManager.GetActiveScene().name.Contains("game"))
		{
			targetTransform      = Player.Instance.animalTransform;
			// CreateJob uses this as the full edge of a cube around the player, so a far clip of
			// 1000 gives a 2500 box reaching 1250 each way.
			cameraClippingPlane  = Camera.main.farClipPlane * 2.5f;
			jobThread            = CreateJob();
			jobThread.CheckItems();

			// The check ran on this thread. With both limits at Int32.MaxValue the spawn loop
			// never yields, so StartCoroutine instantiates every queued item before returning, and
			// only the destroy step waits a frame. The limits are restored right after. Clearing
			// jobThread keeps Update from treating this finished check as pending.
			int previousMaxMillisecond  = maxMilliseconds;
			int previousMaxSpawnPerTick = maxSpawnCountPerFrame;
			maxMilliseconds      = Int32.MaxValue;
			maxSpawnCountPerFrame = Int32.MaxValue;

			manageObjectsCoroutine = StartCoroutine(ManageObjectsEnumerator());

			jobThread             = null;
			maxMilliseconds      = previousMaxMillisecond;
			maxSpawnCountPerFrame = previousMaxSpawnPerTick;
		}
		else
		{
			if (jobThread != null)
			{
				jobThread.Abort();
			}

			if (manageObjectsCoroutine != null)
			{
				StopCoroutine(manageObjectsCoroutine);
				manageObjectsCoroutine = null;
			}
			// New lists, as an aborted job's thread may still be filling the old ones.
			itemsToDestroy = new System.Collections.Generic.List<LocationItem>();
			itemsToSpawn = new System.Collections.Generic.List<LocationItem>();

			int count = locationItems.Count;

			for (int i = 0; i < count; i++)
			{
				// Locks each item as the spawn loops do, then clears its flag and destroys any
				// copy, so the next game scene starts with nothing spawned.
				lock (locationItems[i])
				{
					if (locationItems[i].spawned || locationItems[i].spawnedGameObject)
					{
						locationItems[i].spawned = false;
						Destroy(locationItems[i].spawnedGameObject);
					}
				}
			}
		}
	}

	System.Collections.Generic.List<Transform> FindItems(Transform locationContainerTransform)
	{
		Transform[] childs = locationContainerTransform.Childs();

		int count = childs.Length;

		Transform childTransform = null;

		Renderer childRenderer = null;
		Collider childCollider = null;

		var result = new System.Collections.Generic.List<Transform>();

		for (int i = 0; i < count; i++)
		{
			childTransform = childs[i];

			childRenderer = childTransform.GetComponent<Renderer>();
			childCollider = childTransform.GetComponent<Collider>();

			if (childRenderer || childCollider)
			{
				// Bounds are taken once here, preferring the renderer's over the collider's, so
				// later moves of the source object are not seen by the checks.
				locationItems.Add(new LocationItem {bounds = childRenderer ? childRenderer.bounds : childCollider.bounds, gameObject = childTransform.gameObject});
			}
			else
			{
				result.Add(childTransform);
			}
		}

		return result;
	}

	CheckJob CreateJob()
	{
		// The job gets the manager's own lists, so what it queues is what ManageObjectsEnumerator
		// or ManageObjects later reads and clears.
		var job = new CheckJob
		{
			locationItems = locationItems,
			targetBounds = new Bounds(targetTransform.position, Vector3.one * cameraClippingPlane),
			itemsToSpawn = itemsToSpawn,
			itemsToDestroy = itemsToDestroy
		};

		currentBounds = new Bounds(job.targetBounds.center, job.targetBounds.size);

		return job;
	}

	// Update is called once per frame
	void Update()
	{
		if(targetTransform == null)
		{
			return;
		}

		// The job and the coroutine alternate. A pending job is polled until IsDone, then the
		// coroutine applies its results. Only when neither is running is a fresh job queued,
		// centred on the player's current position.
		if (jobThread != null)
		{
			if (jobThread.IsDone)
			{
				jobThread              = null;
				manageObjectsCoroutine = StartCoroutine(ManageObjectsEnumerator());
			}
		}
		else
		{
			if (manageObjectsCoroutine == null)
			{
				jobThread = CreateJob();
				ThreadsManager.Instance.AddJob(jobThread);
			}
		}
	}

	System.Collections.IEnumerator ManageObjectsEnumerator()
	{
		int spawned = 0;

		var enterTime = DateTime.Now.Millisecond;

		for (int i = 0; i < itemsToSpawn.Count; i++)
		{
			var locationItem = itemsToSpawn[i];
			lock (locationItem)
			{
				locationItem.spawnedGameObject = Instantiate(locationItem.gameObject, locationItem.gameObject.transform.position, locationItem.gameObject.transform.rotation, containerTransform);
				locationItem.spawned           = true;
			}

			spawned++;

			var currentMs = DateTime.Now.Millisecond;

			var msDelta = currentMs - enterTime;

			// Millisecond is only the 0 to 999 part of the clock, so a wrap is corrected: entering
			// at 990 and reading 5 gives -985, then 15.
			if (msDelta < 0)
			{
				msDelta = 1000 + msDelta;
			}
			
			// Pauses a frame after maxSpawnCountPerFrame spawns or once past maxMilliseconds, then
			// restarts the timer.
			if (spawned >= maxSpawnCountPerFrame || msDelta > maxMilliseconds)
			{
				spawned = 0;
				yield return 0;
				enterTime = DateTime.Now.Millisecond;
			}
		}


		// One more frame before destroying, so new pieces appear before old ones vanish; a pass with
		// nothing to spawn waits too, so it never ends inside StartCoroutine, leaving its handle set.
		yield return 0;

		for (int i = 0; i < itemsToDestroy.Count; i++)
		{
			var locationItem = itemsToDestroy[i];
			if(!locationItem.spawned)
			{
				continue;
			}

			Destroy(locationItem.spawnedGameObject);
			locationItem.spawned           = false;
		}

		itemsToSpawn.Clear();
		itemsToDestroy.Clear();
		manageObjectsCoroutine = null;
	}

	/// <summary>
	/// Runs the same spawn and destroy pass as the coroutine, but all in the current frame with no
	/// yields. Clearing manageObjectsCoroutine lets Update queue a new job next frame.
	/// </summary>
	void ManageObjects()
	{
		int spawned = 0;
		for (int i = 0; i < itemsToSpawn.Count; i++)
		{
			var locationItem = itemsToSpawn[i];
			lock (locationItem)
			{
				locationItem.spawnedGameObject = Instantiate(locationItem.gameObject, locationItem.gameObject.transform.position, locationItem.gameObject.transform.rotation, containerTransform);
				locationItem.spawned           = true;
			}

			spawned++;

			if (spawned >= maxSpawnCountPerFrame)
			{
				spawned = 0;
			}
		}

		for (int i = 0; i < itemsToDestroy.Count; i++)
		{
			var locationItem = itemsToDestroy[i];
			lock (locationItem)
			{
				if(!locationItem.spawned)
				{
					continue;
				}

				Destroy(locationItem.spawnedGameObject);
				locationItem.spawned           = false;
			}
		}

		itemsToSpawn.Clear();
		itemsToDestroy.Clear();
		manageObjectsCoroutine = null;
	}

	public void ForceLoadBounds(Bounds bounds)
	{
		if (jobThread != null && !jobThread.IsDone)
		{
			jobThread.Abort();
			jobThread = null;
		}

		if (manageObjectsCoroutine != null)
		{
			StopCoroutine(manageObjectsCoroutine);
		}

		// New lists, as an aborted job's thread may still be filling the old ones.
		itemsToSpawn = new System.Collections.Generic.List<LocationItem>();
		itemsToDestroy = new System.Collections.Generic.List<LocationItem>();
		// The check runs on this thread against the given box instead of the player's, and
		// ManageObjects applies it immediately.
		forceLoadThread              = CreateJob();
		forceLoadThread.targetBounds = bounds;
		forceLoadThread.CheckItems();
		forceLoadThread = null;
		ManageObjects();
	}
}
