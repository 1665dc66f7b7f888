/*
 * Spawns and maintains scene objects in configurable groups. On Awake, each group with spawn set
 * fills one of two kinds of location with random picks from its prefab list: the child transforms
 * of a points container, or free grid-graph nodes around the player. A coroutine then calls
 * CheckSpawned every half second. It forgets destroyed objects, despawns graph objects that left
 * the player's area, and refills toward spawnCount when keepCount is set. The component also
 * searches the prefab lists, filters spawned entries on a worker thread and unregisters objects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

public class GamePrefabs : MonoBehaviour
{
    static GamePrefabs instance;
    /// <summary>
    /// Found in the scene on first use and then cached; it stays null while no GamePrefabs exists.
    /// </summary>
    public static GamePrefabs Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GamePrefabs>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Goes through Instance, so it needs a GamePrefabs in the scene.
    /// </summary>
    public static GamePrefabsSO Prefabs { get { return Instance.prefabs; } }

    public Transform explorePointsContainer;
    [NonSerialized]
    public Transform[] explorePoints;
    [SerializeField]
    GamePrefabsSO prefabs;
    public List<GameItem> items;
    /// <summary>
    /// One wait object, reused by every pass of the check loop.
    /// </summary>
    YieldInstruction yi = new WaitForSeconds(0.5f);

    /// <summary>
    /// One spawn group: which prefabs to use, where to place them and whether to keep their number
    /// up.
    /// </summary>
    [System.Serializable]
    public class GameItem
    {
        public bool spawn = true;
        public string name;
        [Prefix("Тэг для спауна", "Выставляется при спауне объекта. Не изменяет тэг, если строка пуста.")]
        public string tag;
        public List<UnityEngine.Object> items;

        [Prefix("Использовать спаун по графу")]
        public bool useGraphData;

        [Prefix("Спаун сразу по всем точкам")]
        public bool spawnAll = true;

        [Prefix("Случайный поворот по Y")]
        public bool randomYRotation = true;
        /// <summary>
        /// Scratch list of free graph nodes, filled and emptied within each SpawnByGraph.
        /// </summary>
        List<Int3> graphPoints = new List<Int3>();

        public bool randomizeItemsCount;
        public int minSpawnCount = 10;
        public int maxSpawnCount = 50;
        public float rerandomizeTime = 30;
        float nextRandomizeTime;

        [Prefix("Контейнер точек")]
        public Transform pointsContainer;

        public Bounds spawnBounds;

        [HideInInspector]
        public Transform container;
        [HideInInspector]
        public Transform[] points;

        [Prefix("Количество элементов для спауна")]
        public int spawnCount;

        [Prefix("Поддерживать количество")]
        public bool keepCount;

        [Prefix("Хранить границы", "Используется для многопоточности")]
        public bool storeBounds;

        int checkIndex;

        public List<Spawned> spawned;
        List<Bounds> spawnedBounds;
        /// <summary>
        /// Points from pointsContainer that hold no live spawned object.
        /// </summary>
        List<Transform> usefulPoints;

        public class Spawned
        {
            public GameObject go;
            public Transform point;
            public Int3 graphPoint;
            public Bounds bounds;

            public Spawned(GameObject _go, Transform _point)
            {
                go = _go;
                point = _point;
            }
            public Spawned(GameObject _go, Int3 _point)
            {
                go = _go;
                graphPoint = _point;
                // Bounds start at the node; storeBounds replaces them with the collider's.
                bounds = new Bounds((Vector3)_point, Vector3.zero);
            }
        }

        /// <summary>
        /// The container and the spawned list are made only on the first call, so repeat calls add
        /// to the existing group.
        /// </summary>
        public void InitialSpawn()
        {
            if (container == null)
            {
                container = new GameObject(name).transform;
                container.parent = Instance.transform;

                spawned = new List<Spawned>();
            }

            if (useGraphData)
            {
                SpawnByGraph();
            }
            else
            {
                SpawnByTransforms();
            }
        }

        void SpawnByTransforms()
        {
            points = pointsContainer.Childs();
            usefulPoints = new List<Transform>(points);

            if (spawnAll)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    SpawnItem(points[i]);
                }
            }
            else
            {
                // Each pick removes its point from usefulPoints, so no point is used twice within
                // one call.
                for (int i = 0; i < spawnCount; i++)
                {
                    SpawnItem(usefulPoints.RandomItem());
                }
            }
        }

        void SpawnByGraph()
        {
            graphPoints.Clear();
            // Recenters the search area on the player and keeps its configured size.
            spawnBounds = new Bounds(Player.Instance.animalTransform.position, spawnBounds.size);

            List<GraphNode> nodes = Pathfinding.Util.ListPool<GraphNode>.Claim();
            // Requires the first graph to be a GridGraph, or the cast throws.
            nodes.AddRange(((GridGraph)AstarPath.active.graphs[0]).GetNodesInRegion(spawnBounds));

            for (int i = 0; i < nodes.Count; i++)
            {
                // Nodes tagged 1 are never spawned on; stepping i back stops RemoveAt from making
                // the loop skip the next node.
                if (nodes[i].Tag == 1)
                {
                    nodes.RemoveAt(i);
                    i--;
                }
            }

            nodes.ForEach(node =>
            {
                // A node that already holds a spawned item is not used again.
                if (!spawned.Exists(spawnedItem => spawnedItem.graphPoint == node.position))
                {
                    graphPoints.Add(node.position);
                }
            });

            Pathfinding.Util.ListPool<GraphNode>.Release(nodes);

            if (spawnAll)
            {
                for (int i = 0; i < graphPoints.Count; i++)
                {
                    SpawnItem(graphPoints[i]);
                }
            }
            else
            {
                // Fills up to spawnCount. With spawnCount 10 and 7 spawned, 3 random free nodes
                // are requested.
                int cnt = spawnCount - spawned.Count;
                if (cnt > 0 && graphPoints.Count > 0)
                {
                    var list = graphPoints.RandomItems(spawnCount - spawned.Count);
                    for (int i = 0; i < list.Count; i++)
                    {
                        SpawnItem(list[i]);
                    }
                }
            }
            graphPoints.Clear();
        }

        void SpawnItem(Transform point)
        {
            var rot = randomYRotation ? QuaternionExtensions.RandomYRotation() : point.rotation;
            var go = (GameObject)Instantiate(items.RandomItem(), point.position, rot);
            go.transform.parent = container;
            // An empty tag leaves the prefab's own tag in place.
            if (!string.Equals(tag, string.Empty))
            {
                go.tag = tag;
            }
            var newItem = new Spawned(go, point);

            // Copies the collider's world bounds at spawn time. Without storeBounds or a collider,
            // a point-spawned item keeps default bounds.
            if (storeBounds)
            {
                Collider c = newItem.go.GetComponent<Collider>();
                if (c)
                {
                    newItem.bounds = c.bounds;
                }
            }

            spawned.Add(newItem);
            // The point stays taken until CheckSpawned sees its object destroyed.
            usefulPoints.Remove(point);
        }

        void SpawnItem(Int3 intPosition)
        {
            // Graph spawns always get a random Y rotation, whatever randomYRotation says.
            var rot = QuaternionExtensions.RandomYRotation();
            var go = (GameObject)Instantiate(items.RandomItem(), (Vector3)intPosition, rot);
            go.transform.parent = container;
            if (!string.Equals(tag, string.Empty))
            {
                go.tag = tag;
            }
            var newItem = new Spawned(go, intPosition);

            if (storeBounds)
            {
                Collider c = newItem.go.GetComponent<Collider>();
                if (c)
                {
                    newItem.bounds = c.bounds;
                }
            }

            spawned.Add(newItem);
        }

        /// <summary>
        /// Makes one item under parent, at the parent's origin, without recording it in spawned.
        /// The result is null when the prefab lacks TSpawned.
        /// </summary>
        public TSpawned CreateNewWithParent<TSpawned>(Transform parent) where TSpawned : MonoBehaviour
        {
            var rot = randomYRotation ? QuaternionExtensions.RandomYRotation() : Quaternion.identity;

            GameObject go = (GameObject)Instantiate(items.RandomItem(), parent);

            var newItem = go.GetComponent<TSpawned>();
            go.transform.localRotation = rot;
            go.transform.localPosition = Vector3.zero;

            if (!string.Equals(tag, string.Empty))
            {
                go.tag = tag;
            }

            return newItem;
        }


        public TSpawned CreateNewWithParent<TSpawned>(Transform parent, Vector3 localPosition) where TSpawned : MonoBehaviour
        {
            var newItem = CreateNewWithParent<TSpawned>(parent);

            // The offset is added to the zeroed local position, so the item ends up exactly at
            // localPosition.
            newItem.transform.localPosition += localPosition;

            return newItem;
        }

        /// <summary>
        /// While the list is below spawnCount, each tick lowers checkIndex by one. On the next
        /// tick, a non-empty list finds it at -1, resets it to 0 and returns early, so refills run
        /// at most every other tick. Example: with checkIndex 0 and 5 of 10 spawned, one tick
        /// spawns and decrements, and the next tick only resets.
        /// </summary>
        public void CheckSpawned()
        {
            if (spawned.Count != 0 && (checkIndex >= spawned.Count || checkIndex < 0))
            {
                checkIndex = 0;
                return;
            }

            // Unity's null check also matches objects that have been destroyed; their points are
            // free again.
            if (!useGraphData)
                usefulPoints.AddRange(spawned.FindAll(spawnedItem => spawnedItem.go == null).ConvertAll(spawnedItem => spawnedItem.point));
            // Destroyed objects leave the list in both modes.
            int destroyedCnt = spawned.RemoveAll(spawnedItem => spawnedItem.go == null);
            // Area-based despawning waits for a tick on which nothing was destroyed. Graph items
            // without stored collider bounds are tested as a zero-size box at their node.
            if (destroyedCnt == 0 && useGraphData)
            {
                spawnBounds = new Bounds(Player.Instance.animalTransform.position, spawnBounds.size);

                List<Spawned> destroyTargets = spawned.FindAll(obj => !obj.bounds.Intersects(spawnBounds));
                foreach (var del in destroyTargets)
                {
                    Destroy(del.go);
                }
                // Destroy takes effect later in the frame, so these entries are removed now rather
                // than by the null check on a later tick.
                spawned.RemoveAll(obj => destroyTargets.Contains(obj));
            }

            if (spawned.Count < spawnCount)
            {
                // Graph mode refills every missing slot at once; transform mode adds one item per
                // tick.
                if (useGraphData)
                {
                    if (keepCount)
                    {
                        SpawnByGraph();
                    }
                }
                else
                {
                    if (keepCount && usefulPoints.Count > 0)
                    {
                        SpawnItem(usefulPoints.RandomItem());
                    }
                }
                checkIndex--;
            }
        }
    }

    /// <summary>
    /// Initial spawning happens here, so graph-based groups need the player and the active
    /// pathfinding graph to exist already.
    /// </summary>
    void Awake()
    {
        if (explorePointsContainer != null)
            explorePoints = explorePointsContainer.Childs();

        foreach (var item in items)
        {
            if (item.spawn)
                item.InitialSpawn();
        }
    }

    void Start()
    {
        // Car points are filled only in the scene named game, and they are written into the shared
        // prefabs asset.
        if (SceneManager.GetActiveScene().name.Equals("game"))
        {
            if (prefabs.carPointsContainer != null)
                prefabs.carPoints = prefabs.carPointsContainer.Childs();
        }
        StartCoroutine(CheckPrefabs());
    }

    /// <summary>
    /// Loops for the life of the coroutine, checking each spawn-enabled group after every
    /// half-second wait.
    /// </summary>
    IEnumerator CheckPrefabs()
    {
        while (true)
        {
            yield return yi;
            foreach (var item in items)
            {
                if (item.spawn)
                    item.CheckSpawned();
            }
        }
    }

    /// <summary>
    /// Returns the first match in group order, or null. The predicate should match only T objects,
    /// because the cast throws on any other type.
    /// </summary>
    public T Find<T>(Predicate<UnityEngine.Object> match) where T : UnityEngine.Object
    {
        foreach (var item in items)
        {
            T result = (T)item.items.Find(match);
            if (result)
            {
                return result;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects matches from every group's prefab list, in group order.
    /// </summary>
    public List<UnityEngine.Object> FindAll(Predicate<UnityEngine.Object> match)
    {
        List<UnityEngine.Object> result = new List<UnityEngine.Object>();
        foreach (var item in items)
        {
            result.AddRange(item.items.FindAll(match));
        }
        return result;
    }

    /// <summary>
    /// Copies the current spawned entries on the calling thread, then queues a job that filters the
    /// copy. The returned job's spawnedList holds the matches once its ThreadFunction has run. The
    /// predicate runs off the main thread, where Unity objects should not be touched, so it can
    /// lean on data such as stored bounds.
    /// </summary>
    public FindItemsJob FindAllAsync(List<GameItem> searchGameItems, Predicate<GameItem.Spawned> match)
    {
        List<GameItem.Spawned> spawned = new List<GameItem.Spawned>();
        for (int i = 0, cnt = searchGameItems.Count; i < cnt; i++)
        {
            spawned.AddRange(searchGameItems[i].spawned);
        }
        var newJob = new FindItemsJob(){
            spawnedList = spawned,
            match = match
        };
        MyTools.Threads.ThreadsManager.Instance.AddJob(newJob);
        return newJob;
    }

    public class FindItemsJob : MyTools.Threads.ThreadedJob
    {
        public List<GameItem.Spawned> spawnedList = new List<GameItem.Spawned>();
        public Predicate<GameItem.Spawned> match;

        public FindItemsJob() : base(null, null)
        {
        }

        /// <summary>
        /// Walks backwards so that RemoveAt does not shift entries that are not yet tested.
        /// </summary>
        protected override void ThreadFunction()
        {
            int cnt = spawnedList.Count;
            for (int i = cnt - 1; i >= 0; i--)
            {
                if (!match(spawnedList[i]))
                {
                    spawnedList.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Unregisters only the first entry for go, and does not destroy the object.
    /// </summary>
    public void Remove(GameObject go)
    {
        int index = -1;
        foreach (var item in items)
        {
            if (item == null || item.spawned == null) continue;
            index = item.spawned.FindIndex(spawned => spawned != null && spawned.go == go);
            if (index >= 0)
            {
                item.spawned.RemoveAt(index);
                break;
            }
        }
    }
}
