/*
 * Spawns and culls wild bots around the player in configured areas. Each BotArea holds candidate
 * points, taken from child transforms or from grid-graph nodes inside an outer box but outside an
 * inner box, and records occupied points in spawnedVectors. Initialize spawns a first batch in
 * each area. After that, InstantiateBotsCoroutine cycles through the areas, re-centering graph
 * areas on the player and topping each area up toward randomizedActiveBots, while a once-a-second
 * pass destroys or disables bots beyond the maximum distance. Spawned bots and AI players are
 * collected through spawn callbacks, and AI players are enabled only near the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using MyTools.Threads;
using Animals.Missions;
using Animals.Missions.Tasks;

public class BotManager : MonoBehaviour
{
    private static BotManager instance;
    public static BotManager Instance
    {
        get
        {
            // Found lazily and cached; nothing else assigns the field.
            if (instance == null)
            {
                instance = FindObjectOfType<BotManager>();
            }
            return instance;
        }
    }

    [Serializable]
    public class BotArea
    {
        public string name;
        public Transform pointsContainer;
        [HideInInspector]
        public Vector3[] points;
        //Options for random item
        public Bot[] botsPrefabs;
        /// <summary>
        /// Bots spawned in this area, walked in slices by Update.
        /// </summary>
        internal List<Bot> spawnedBots;
        // The graph search queued last, aborted when the scene goes.
        internal GetGraphPointsThreaded pointsJob;
        [Header("Удалять ли ботов на расстоянии. Выключает их, если false")]
        public bool destroyBotsOnDistance = true;
        public bool randomizeActiveBots;
        //min spawn distance, to avoid spawn in front of player
        public float minBotSpawnDistance = 100;
        public float maxBotSpawnDistance = 150;
        /// <summary>
        /// Squared so distances can be compared against sqrMagnitude without a square root; a
        /// maximum of 150 gives 22500 and a minimum of 100 gives 10000.
        /// </summary>
        internal float sqrMaxBotDistance;
        internal float sqrMinBotDistance;
        //Для случайного выбора минимального и максимального числа ботов
        public float rerandomizeTime = 30;
        public int minActiveBots = 10;
        public int maxActiveBots = 30;
        public bool spawnByGraph = false;
        public Bounds innerBounds;
        public Bounds outerBounds;
        /// <summary>
        /// Current target bot count for the area; RandomizeActiveBots and Update overwrite it.
        /// </summary>
        public int randomizedActiveBots = 20;
        internal Transform botContainer;
        public int respawnSpeed = 10;
        /// <summary>
        /// Index of the slice of botCheckStep bots that Update checks next.
        /// </summary>
        internal int currentStep;
        internal int botCheckStep = 10;
        /// <summary>
        /// Starts at -1 so the first check rerolls at once when randomizeActiveBots is set.
        /// </summary>
        private float nextRandomizeTime = -1;
        /// <summary>
        /// Spawn points currently in use; refills skip these, and RemoveBot frees one.
        /// </summary>
        internal List<Vector3> spawnedVectors = new List<Vector3>();

        public void Initialize()
        {
            spawnedBots = new List<Bot>();
            RandomizeActiveBots();
            if (spawnByGraph)
            {
                GetGraphPoints(false);
            }
            else
            {
                GetTransformPoints();
            }
            botContainer = new GameObject(name).transform;
            // Relies on the manager's Awake having created areasContainer before calling
            // Initialize.
            botContainer.SetParent(BotManager.Instance.areasContainer);
            sqrMaxBotDistance = maxBotSpawnDistance * maxBotSpawnDistance;
            sqrMinBotDistance = minBotSpawnDistance * minBotSpawnDistance;
            List<Vector3> botPoints = new List<Vector3>(points);

            // botIndex advances only on a spawn, but every tried point is removed, so each point
            // is tried at most once. The loop stops at the target or when the points run out.
            for (int botIndex = 0; botIndex < randomizedActiveBots;)
            {
                if (botPoints.Count <= 0)
                {
                    break;
                }
                var iPoint = UnityEngine.Random.Range(0, botPoints.Count);
                var randomPoint = botPoints[iPoint];
                var sqrDistance = (Player.Instance.transform.position - randomPoint).sqrMagnitude;
                // Distance is ignored when far bots are only disabled. Otherwise the point must
                // lie between the two radii; for example, a point 120 away (14400) passes and one
                // 50 away (2500) fails.
                if (!destroyBotsOnDistance || (sqrDistance > sqrMinBotDistance && sqrDistance < sqrMaxBotDistance))
                {
                    var randomBot = Instantiate(GetBot(), randomPoint, QuaternionExtensions.RandomYRotation(), botContainer);
                    randomBot.spawnArea = this;
                    spawnedBots.Add(randomBot);
                    randomBot.spawnPoint = randomPoint;
                    spawnedVectors.Add(randomPoint);
                    botIndex++;
                }
                botPoints.RemoveAt(iPoint);
            }
        }

        public Bot GetBot()
        {
            // Copies the prefabs so the weighting below leaves the serialized array unchanged.
            var prefabsList = new List<Bot>(botsPrefabs);
            var defaultBotsCount = prefabsList.Count;

            var mission = MissionManager.Instance.currentMission;
            if (mission != null)
            {
                var currentTask = mission.currentTask;
                // While the current mission task is KillAnimalByName, the matching animal spawns
                // more often.
                if (currentTask is KillAnimalByName)
                {
                    var killAnimalByNameTask = currentTask as KillAnimalByName;
                    var targetBot = (Bot)null;

                    for (var i = 0; i < prefabsList.Count && targetBot == null; i++)
                    {
                        // Takes the first prefab whose lowercased name contains nameMask, so the
                        // mask matches only lowercase text.
                        if (prefabsList[i].name.ToLower().Contains(killAnimalByNameTask.nameMask))
                        {
                            targetBot = prefabsList[i];
                        }
                    }
                    if (targetBot != null)
                    {
                        // Adds a third of the prefab count again. For example, six prefabs give
                        // two extra copies, raising the target's chance from 1 in 6 to 3 in 8;
                        // with fewer than three prefabs nothing is added.
                        for (var i = 0; i < defaultBotsCount/3; i++)
                        {
                            prefabsList.Add(targetBot);
                        }
                    }
                }
            }

            return prefabsList.RandomItem();
        }

        public void GetTransformPoints()
        {
            // One point per child, in child order.
            var childs = pointsContainer.Childs();
            points = new Vector3[childs.Length];
            for (var iPoint = 0; iPoint < points.Length; iPoint++)
            {
                points[iPoint] = childs[iPoint].position;
            }
        }

        public IEnumerator GetGraphPoints(bool threaded = false)
        {
            // Threaded mode hands the search to ThreadsManager and waits a frame at a time until
            // the job reports done; pointsJob keeps the job reachable for OnDestroy.
            if (threaded)
            {
                var getGraphPointsThreaded = pointsJob = new GetGraphPointsThreaded();
                getGraphPointsThreaded.outerBounds = outerBounds;
                getGraphPointsThreaded.innerBounds = innerBounds;
                ThreadsManager.Instance.AddJob(getGraphPointsThreaded);
                yield return new WaitUntil(() => getGraphPointsThreaded.IsDone);
                points = getGraphPointsThreaded.points;
            }
            else
            {
                // Main-thread mode reads the nodes of the first graph inside outerBounds, skips
                // tag 1 nodes, and spreads the work over several frames.
                var nodes = (AstarPath.active.graphs[0] as GridGraph).GetNodesInRegion(outerBounds);
                var globalNodes = new List<Int3>();
                for (var i = 0; i < nodes.Count; i++)
                {
                    if (nodes[i].Tag != 1)
                    {
                        globalNodes.Add(nodes[i].position);
                    }
                }

                var list = new List<Vector3>();
                yield return 0;
                var globalPoints = new Vector3[globalNodes.Count];
                for (var iPoint = 0; iPoint < globalPoints.Length; iPoint++)
                {
                    globalPoints[iPoint] = (Vector3)globalNodes[iPoint];
                }
                list.AddRange(globalPoints);
                yield return 0;
                var steps = 0;
                for (var i = 0; i < list.Count; i++)
                {
                    // Drops points inside innerBounds and steps i back so the element shifted into
                    // slot i is also checked; it yields every 20 checks.
                    if (innerBounds.Contains(list[i]))
                    {
                        list.RemoveAt(i);
                        i--;
                    }
                    steps++;
                    if (steps % 20 == 0)
                    {
                        yield return 0;
                    }
                }
                yield return 0;
                points = list.ToArray();
            }
        }

        public void InstantGetGraphPoints()
        {
            // Runs the same search in one frame without yielding; unlike GetGraphPoints, it keeps
            // nodes of every tag.
            var nodes = (AstarPath.active.graphs[0] as GridGraph).GetNodesInRegion(outerBounds);
            var globalNodes = new List<Int3>();
            for (var i = 0; i < nodes.Count; i++)
            {
                globalNodes.Add(nodes[i].position);
            }

            var list = new List<Vector3>();
            var globalPoints = new Vector3[globalNodes.Count];
            for (var iPoint = 0; iPoint < globalPoints.Length; iPoint++)
            {
                globalPoints[iPoint] = (Vector3)globalNodes[iPoint];
            }
            list.AddRange(globalPoints);
            list.RemoveAll((Vector3 point) => innerBounds.Contains(point));
            points = list.ToArray();
        }

        public class GetGraphPointsThreaded : ThreadedJob
        {
            public Vector3[] points;
            public Bounds outerBounds;
            public Bounds innerBounds;

            public GetGraphPointsThreaded() : base(null, null)
            {
            }

            protected override void ThreadFunction()
            {
                var nodes = (AstarPath.active.graphs[0] as GridGraph).GetNodesInRegion(outerBounds);
                var iMax = nodes.Count - 1;
                // Walks backwards so RemoveAt does not skip the next node.
                for (var i = iMax; i >= 0; i--)
                {
                    if (nodes[i].Tag == 1)
                    {
                        nodes.RemoveAt(i);
                    }
                }

                var outerPoints = new List<Vector3>();
                var globalPoints = new Vector3[nodes.Count];
                for (var iPoint = 0; iPoint < globalPoints.Length; iPoint++)
                {
                    globalPoints[iPoint] = (Vector3)nodes[iPoint].position;
                }
                // Keeps only points outside innerBounds, leaving the band between the two boxes.
                for (int i = 0, c = globalPoints.Length; i < c; i++)
                {
                    if (!innerBounds.Contains(globalPoints[i]))
                    {
                        outerPoints.Add(globalPoints[i]);
                    }
                }
                points = outerPoints.ToArray();
            }
        }

        private void RandomizeActiveBots()
        {
            if (randomizeActiveBots && nextRandomizeTime < Time.time)
            {
                nextRandomizeTime = Time.time + rerandomizeTime;
                // Random.Range with ints excludes the upper bound, so a range of 10 to 30 yields
                // 10 through 29.
                randomizedActiveBots = UnityEngine.Random.Range(minActiveBots, maxActiveBots);
            }
            else
            {
                // Also taken when randomizing is on but its reroll time has not come.
                randomizedActiveBots = maxActiveBots;
            }
        }

        public void Update()
        {
            // Checks botCheckStep bots per call in round robin. With 10 per step and 25 bots,
            // calls cover 0–9, 10–19 and 20–24; then 30 > 25 resets the step to the start.
            var iMax = currentStep * botCheckStep;
            for (var i = iMax; i < iMax + botCheckStep && i < spawnedBots.Count; i++)
            {
                CheckBot(spawnedBots[i]);
            }
            currentStep++;
            if (currentStep * botCheckStep > spawnedBots.Count)
            {
                currentStep = 0;
            }

            // Rerolls the target every rerandomizeTime seconds; after Initialize, only this code
            // rerolls.
            if (randomizeActiveBots && nextRandomizeTime < Time.time)
            {
                nextRandomizeTime = Time.time + rerandomizeTime;
                randomizedActiveBots = UnityEngine.Random.Range(minActiveBots, maxActiveBots);
            }
        }

        private void CheckBot(Bot bot)
        {
            CheckBot(bot.gameObject);
        }

        private void CheckBot(GameObject bot)
        {
            var sqrDistance = (Player.Instance.transform.position - bot.transform.position).sqrMagnitude;
            // Only the maximum distance is checked here. Far bots are destroyed or deactivated,
            // and a deactivated bot comes back once it is within range again.
            if (sqrDistance > sqrMaxBotDistance)
            {
                if (destroyBotsOnDistance)
                {
                    Destroy(bot);
                }
                else
                {
                    bot.SetActive(false);
                }
            }
            else
            {
                if (!destroyBotsOnDistance)
                {
                    bot.SetActive(true);
                }
            }
        }

        public void RemoveBot(Bot bot)
        {
            if (bot != null && bot.spawnArea != null)
            {
                // Frees the point so InstantiateBotsCoroutine can reuse it; Remove drops one
                // matching vector.
                spawnedVectors.Remove(bot.spawnPoint);
                if (spawnedBots != null)
                {
                    spawnedBots.Remove(bot);
                }
            }
        }
    }

    public List<BotArea> botAreas;
    public Transform allysPointsContainer;
    [HideInInspector]
    public Transform[] allysPoints;
    public List<Bot> allBotsList;
    /// <summary>
    /// Invoked with each spawned bot; Awake hooks AddBot so that allBotsList collects it.
    /// </summary>
    public Action<Bot> BotSpawned;
    public Action<AIPlayer> AISpawned;
    public List<AIPlayer> allAIsList;
    public float aiEnablingDistance = 75;
    /// <summary>
    /// Squared form of aiEnablingDistance; 75 gives 5625.
    /// </summary>
    private float aiEnablingSqrDistance;
    private Transform player;
    private Transform areasContainer;
    /// <summary>
    /// One cached instruction is reused each loop instead of creating a new wait every second.
    /// </summary>
    private YieldInstruction yi = new WaitForSeconds(1f);
    
    private void Awake()
    {
        if (GameManager.Instance.IsMultiplayer)
        {
            // In multiplayer, the areas named Allies and Bosses are dropped before any spawning.
            botAreas.RemoveAll((BotArea area) => area.name.Equals("Allies") || area.name.Equals("Bosses"));
        }
        BotSpawned += AddBot;
        AIPlayer.AISpawnedAction += AddAI;
        allysPoints = allysPointsContainer.Childs();
        // Must exist before Initialize, since each area parents its container to it.
        areasContainer = new GameObject("BotAreasContainer").transform;
        aiEnablingSqrDistance = aiEnablingDistance * aiEnablingDistance;
        player = Player.Instance.transform;
        Initialize();
    }

    private void AddAI(AIPlayer ai)
    {
        allAIsList.Add(ai);
    }

    private void AddBot(Bot bot)
    {
        allBotsList.Add(bot);
    }

    private void OnDestroy()
    {
        // A search still queued when the scene goes would read a grid that is gone.
        foreach (var area in botAreas) area.pointsJob?.Abort();
    }

    private void Start()
    {
        StartCoroutine(InstantiateBotsCoroutine());
        StartCoroutine(CheckBotAreasCoroutine());
        StartCoroutine(CheckAIsCoroutine());
    }

    private IEnumerator CheckBotAreasCoroutine()
    {
        while (true)
        {
            // Runs every area's culling and reroll once a second.
            yield return yi;
            foreach (var area in botAreas)
            {
                area.Update();
            }
        }
    }

    private IEnumerator CheckAIsCoroutine()
    {
        while (true)
        {
            var playerPos = player.position;
            // Checks one AI per frame; for example, 30 AIs take about 31 frames per full pass.
            for (var i = 0; i < allAIsList.Count; i++)
            {
                var aiPlayer = allAIsList[i];
                if (aiPlayer != null)
                {
                    var isAiActive = (aiPlayer.animalTransform.position - playerPos).sqrMagnitude < aiEnablingSqrDistance;
                    aiPlayer.Active = isAiActive;
                }
                yield return 0;
            }
            yield return 0;
        }
    }

    private void Initialize()
    {
        foreach (var area in botAreas)
        {
            area.Initialize();
        }
    }

    private IEnumerator InstantiateBotsCoroutine()
    {
        while (true)
        {
            var botAreasCount = botAreas.Count;
            var botArea = (BotArea)null;
            for (int i = 0; i < botAreasCount; i++)
            {
                botArea = botAreas[i];
                if (botArea.spawnByGraph)
                {
                    // Before each refill, graph areas are re-centered on the player, keeping their
                    // box sizes, and searched again on a worker job.
                    botArea.innerBounds = new Bounds(player.position, botArea.innerBounds.size);
                    botArea.outerBounds = new Bounds(player.position, botArea.outerBounds.size);
                    yield return StartCoroutine(botArea.GetGraphPoints(true));
                }
                var botPoints = new List<Vector3>(botArea.points);
                // Removes points already in use, yielding every fifth check.
                for (int iPoint = 0; iPoint < botArea.spawnedVectors.Count; iPoint++)
                {
                    var index = botPoints.IndexOf(botArea.spawnedVectors[iPoint]);
                    if (index >= 0)
                    {
                        botPoints.RemoveAt(index);
                    }
                    if (iPoint % 5 == 0)
                    {
                        yield return 0;
                    }
                }
                yield return 0;
                // The area's current count comes from occupied points, not from spawnedBots.
                var spawnedCount = botArea.spawnedVectors.Count;
                var steps = 0;
                while (spawnedCount < botArea.randomizedActiveBots && botPoints.Count > 0)
                {
                    var randomIndex = UnityEngine.Random.Range(0, botPoints.Count);
                    var randomPoint = botPoints[randomIndex];
                    var sqrDistance = (player.position - randomPoint).sqrMagnitude;
                    // Unlike Initialize, refills always apply the minimum and maximum distance, so
                    // nothing spawns closer than the minimum.
                    if (sqrDistance > botArea.sqrMinBotDistance && sqrDistance < botArea.sqrMaxBotDistance)
                    {
                        var randomBot = Instantiate(botArea.GetBot(), randomPoint, QuaternionExtensions.RandomYRotation(), botArea.botContainer);
                        randomBot.spawnArea = botArea;
                        botArea.spawnedBots.Add(randomBot);
                        randomBot.spawnPoint = randomPoint;
                        botArea.spawnedVectors.Add(randomPoint);
                        spawnedCount++;
                    }
                    botPoints.RemoveAt(randomIndex);
                    steps++;
                    // Yields after respawnSpeed + 1 attempts; with 10, that is every eleventh
                    // attempt.
                    if (steps > botArea.respawnSpeed)
                    {
                        steps = 0;
                        yield return 0;
                    }
                }
                yield return 0;
            }
            // Also waits a frame when there is no area, so the loop never holds the main thread.
            yield return 0;
        }
    }

    public void RemoveBot(Bot bot)
    {
        if (bot != null && bot.spawnArea != null)
        {
            bot.spawnArea.RemoveBot(bot);
        }
    }

    public Vector3 GetTargetPoint(Bot bot)
    {
        // Bots without an area or without points get a random point from OnlineRoomManager.
        if (bot != null && bot.spawnArea != null && bot.spawnArea.points != null && bot.spawnArea.points.Length > 0)
        {
            return bot.spawnArea.points.RandomItem();
        }
        else
        {
            return Singleton<OnlineRoomManager>.Instance.RandomPoint();
        }
    }

    public List<Bot> GetBots(Predicate<Bot> match = null, Bounds? bounds = null)
    {
        var outputBots = (List<Bot>)null;
        var botsBuffer = new List<Bot>();
        // Applies the predicate first and the bounds second; with neither, the result is a fresh
        // copy of allBotsList.
        if (match != null)
        {
            botsBuffer.AddRange(allBotsList.FindAll(match));
        }
        else
        {
            botsBuffer.AddRange(allBotsList);
        }
        if (bounds != null)
        {
            outputBots = new List<Bot>();
            var iBot = 0;
            var botCount = botsBuffer.Count;
            var currentBot = (Bot)null;
            for (; iBot < botCount; iBot++)
            {
                currentBot = botsBuffer[iBot];
                // Null entries are skipped only when filtering by bounds; without bounds they are
                // returned as they are.
                if (currentBot == null)
                {
                    continue;
                }
                // Bounds filtering reads each bot's Collider, so every bot checked must have one.
                var collider = currentBot.GetComponent<Collider>();
                if (collider.bounds.Intersects((Bounds)bounds))
                {
                    outputBots.Add(currentBot);
                }
            }
        }
        else
        {
            outputBots = botsBuffer;
        }
        return outputBots;
    }
}
