/*
 * Fills an online room with spawned remote players and gives each one a UserInfo profile, either
 * reused from a saved pool or newly generated. Start loads that pool through SaveManager,
 * registers the local player and builds spawn points from the child transforms of a location
 * object. It then starts coroutines that move the member count toward a random target, watch the
 * network connection, and copy player positions into their profiles. ConnectUser and
 * DisconnectUser keep players and usingUserInfos in step and raise UserConnected and
 * UserDisconnected. A death wipes the profile's position, name and progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Animals.Abilities.AI;
using GameCore;

public class OnlineRoomManager : Singleton<OnlineRoomManager>
{
    /// <summary>
    /// Saved pool of every generated profile. Save does not write anything itself; it hands the
    /// container to the callback that Start installs, which passes it to SaveManager.
    /// </summary>
    [Serializable]
    public class UserInfosContainer : ScriptableObject, ISavable
    {
        public List<UserInfo> userInfos;
        private Action<UnityEngine.Object> saveCallback;

        private void OnEnable()
        {
            name = "UserInfos";

            // Creates the list when deserialization or CreateInstance left it null, so callers can
            // add to it at once.
            if (userInfos == null)
            {
                userInfos = new List<UserInfo>();
            }
        }

        public void SetNeedToSaveListener(Action<UnityEngine.Object> callback)
        {
            saveCallback = callback;
        }

        public void Save()
        {
            saveCallback?.Invoke(this);
        }
    }

    public OnlineRoomManager.UserInfosContainer userInfosContainer;

    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    public Transform locationItemForSpawn;

    /// <summary>
    /// World positions of the descendants of locationItemForSpawn, without the root itself. They
    /// are built once, on first use.
    /// </summary>
    private Vector3[] spawnPoints;
    /// <summary>
    /// Profiles currently assigned to spawned players, so that LoadUserInfo never hands one profile
    /// to two players at the same time.
    /// </summary>
    private List<UserInfo> usingUserInfos = new List<UserInfo>();

    public string locationItemForSpawnName = "Bushees";
    /// <summary>
    /// Chance from 0 to 1 that a connecting player gets a new profile instead of a saved one. For
    /// example, 0.7 gives a new profile about 70% of the time.
    /// </summary>
    public float generateUserInfoPossibility = 0.7f;
    public int minRoomMembers = 3;
    public int maxRoomMembers = 8;
    public float minRerandomTime = 30;
    public float maxRerandomTime = 90;
    public Transform initialSpawnPoint;
    public Action<IUser> UserConnected;
    public Action<IUser> UserDisconnected;
    public Animal remotePlayerPrefab;

    [SerializeField] private AnimationCurve levelDistributionCurve;

    private List<IUser> players = new List<IUser>();
    private int neededPlayers;
    /// <summary>
    /// Starts at 0, so the first waits in RoomManagerCoroutine last only a frame.
    /// </summary>
    private float nextMemberChangesTime;
    private Coroutine checkPlayersCoroutine;
    private bool initialSpawnComplete;
    /// <summary>
    /// Lets Start run its setup only once, because RandomPoint may call Start before Unity does.
    /// </summary>
    [NonSerialized] private bool initialized;

    private void Start()
    {
        if (initialized) return;
        // In single-player the room is pinned to one member, and the room and connection
        // coroutines are not started below.
        if (PlayerPrefs.GetInt("IsMultiplayer", 1) == 0)
        {
            minRoomMembers = 1;
            maxRoomMembers = 1;
        }

        userInfosContainer = Singleton<SaveManager>.Instance.LoadObject<UserInfosContainer>("OnlineRoomManager+UserInfosContainer", userInfosContainer);
        // Falls back to an empty container when nothing was loaded.
        if (userInfosContainer == null)
        {
            userInfosContainer = ScriptableObject.CreateInstance<UserInfosContainer>();
        }

        if (userInfosContainer.userInfos == null)
        {
            userInfosContainer.userInfos = new List<UserInfo>();
        }
        userInfosContainer.SetNeedToSaveListener(container => Singleton<SaveManager>.Instance.SaveObject(container, false, true));

        // The local player counts toward the room size but is never a candidate for removal, since
        // only AIPlayers are disconnected.
        players.Add(Player.Instance);
        InitializeRandomPoints();
        if (PlayerPrefs.GetInt("IsMultiplayer", 1) != 0)
        {
            StartCoroutine(RoomManagerCoroutine());
            StartCoroutine(CheckConnectionCoroutine());
        }
        // Saves at once, so the container is present in the save even before any profile is
        // generated.
        Singleton<SaveManager>.Instance.SaveObject(userInfosContainer, false, true);
        checkPlayersCoroutine = StartCoroutine(CheckPlayersCoroutine());
        initialized = true;
    }

    private IEnumerator CheckConnectionCoroutine()
    {
        while (true)
        {
            // When the connection is lost, the ConnectFailed state is shown for 3 seconds, then
            // the game returns to the main menu. The check repeats every 3 seconds.
            if (!GameNetwork.Network.IsConnected())
            {
                GameManager.Instance.SetGameState(GameManager.GameState.ConnectFailed);
                yield return new WaitForSeconds(3);
                GameManager.Instance.ButtonMainMenu();
            }

            yield return new WaitForSeconds(3);
        }
    }

    /// <summary>
    /// Walks the players, storing each Animal's position in its profile's lastPosition, with a 0.3
    /// s pause after each one. A pass over 4 players therefore takes 1.2 s. Count is read again on
    /// every step, so players that join or leave during a pause are handled. These stored positions
    /// are what SetUserPosition restores when a profile is reused.
    /// </summary>
    private IEnumerator CheckPlayersCoroutine()
    {
        while (true)
        {
            for (int i = 0; i < players.Count; i++)
            {
                var user = players[i];
                var animal = user as Animal;
                if (animal != null)
                {
                    players[i].GetUserInfo().lastPosition.Value = animal.animalTransform.position;
                }
                yield return new WaitForSeconds(0.3f);
            }
        }
    }

    private IEnumerator RoomManagerCoroutine()
    {
        while (true)
        {
            // The integer Random.Range excludes its maximum, so 3 and 8 give a target of 3 to 7.
            // When minimum and maximum are equal, such as 1 and 1, it returns that value.
            neededPlayers = UnityEngine.Random.Range(minRoomMembers, maxRoomMembers);
            if (!initialSpawnComplete)
            {
                // On the first pass only, a batch of 0 to maxRoomMembers - 1 bots connects at
                // once. This can overshoot neededPlayers; later passes trim the room by one bot
                // per cycle.
                int needToConnect = UnityEngine.Random.Range(0, maxRoomMembers);
                if (players.Count < neededPlayers)
                {
                    for (int i = 0; i < needToConnect; i++)
                    {
                        ConnectUser();
                    }
                }
                initialSpawnComplete = true;
            }

            yield return new WaitForSeconds(nextMemberChangesTime);
            if (players.Count < neededPlayers)
            {
                // Adds the missing members one at a time, nextMemberChangesTime apart. With 2
                // players and a target of 5, three bots connect.
                for (int i = players.Count; i < neededPlayers; i++)
                {
                    ConnectUser();
                    yield return new WaitForSeconds(nextMemberChangesTime);
                }
            } else if (players.Count > neededPlayers)
            {
                var availablePlayers = new List<IUser>();
                var playersCount = players.Count;
                AIPlayer playerToDisconnect = null;

                // Builds the removal candidates. Only AIPlayers outside the BossRaid tactics group
                // and not listed as raid participants qualify. At most one of them is removed per
                // cycle.
                for (int i = 0; i < playersCount; i++)
                {
                    playerToDisconnect = players[i] as AIPlayer;
                    // Bots in the BossRaid tactics group, or in a raid before its fight, are never
                    // removed.
                    if (playerToDisconnect != null && playerToDisconnect.GetAbility<StrategyAbility>().CurrentTacticsGroup != TacticsGroup.BossRaid
                        && (BossRaid.Instance == null || !BossRaid.Instance.participantsList.Contains(playerToDisconnect)))
                    {
                        availablePlayers.Add(playerToDisconnect);
                    }
                }

                if (availablePlayers.Count > 0)
                {
                    DisconnectUser(availablePlayers.RandomItem() as AIPlayer);
                }
            }

            // The float Random.Range includes both ends, so the delay falls between 30 and 90
            // seconds by default.
            nextMemberChangesTime = UnityEngine.Random.Range(minRerandomTime, maxRerandomTime);
            yield return new WaitForSeconds(nextMemberChangesTime);
        }
    }

    private void DisconnectUser(AIPlayer aIPlayer)
    {
        var iUser = aIPlayer as IUser;
        // The event fires before the player is removed, so listeners can still find it in players.
        UserDisconnected?.Invoke(iUser);
        players.Remove(iUser);
        // Its profile can be handed out again.
        usingUserInfos.Remove(iUser.GetUserInfo());
        Destroy(aIPlayer.mapMark);
        Destroy(aIPlayer.gameObject);
    }

    private void ConnectUser()
    {
        // The prefab is spawned at initialSpawnPoint as a child of this manager. It throws if the
        // prefab does not implement IUser.
        var remotePlayerGO = UnityEngine.Object.Instantiate(remotePlayerPrefab, initialSpawnPoint.position, initialSpawnPoint.rotation, transform);
        var remotePlayer = remotePlayerGO as IUser;
        if (remotePlayer == null) throw new Exception("Неподходящий префаб игрока");
        LoadUserInfo(remotePlayer);
        var userInfo = remotePlayer.GetUserInfo();
        if (userInfo == null) remotePlayer.SetUserInfo(GenerateUserInfo());

        var lastPositionProperty = remotePlayer.GetUserInfo().lastPosition;
        // A profile with level above 0 whose stored position is within about 0.32 units of the
        // origin (sqrMagnitude < 0.1) gets a random spawn point. Level-0 profiles, such as ones
        // wiped by a death, stay at initialSpawnPoint.
        if (userInfo.level.Value > 0)
        {
            var lastPos = lastPositionProperty.Value;
            if (lastPos.sqrMagnitude < 0.1f)
            {
                GenerateUserPosition(userInfo);
            }
        }

        // Only positions more than 1 unit from the origin are applied, so zeroed positions keep
        // the spawn location.
        if (lastPositionProperty.Value.sqrMagnitude > 1)
        {
            SetUserPosition(remotePlayer);
        }

        UserConnected?.Invoke(remotePlayer);
        players.Add(remotePlayer);
        var animal = remotePlayer as Animal;
        var health = animal.GetAbility<Health>();
        // Subscribes to the bot's death so its profile gets reset by OnPlayerDeath.
        health.Death += OnPlayerDeath;
    }

    public Vector3 RandomPoint()
    {
        // Runs the full setup early when called before Start. The initialized flag then skips
        // Unity's own call to Start.
        if (spawnPoints == null)
        {
            Start();
        }
        return spawnPoints.RandomItem();
    }

    public void GenerateUserPosition(UserInfo userInfo)
    {
        if (spawnPoints == null || spawnPoints.Length == 0)
        {
            InitializeRandomPoints();
        }
        userInfo.lastPosition.Value = spawnPoints.RandomItem();
    }

    private void InitializeRandomPoints()
    {
        if (locationItemForSpawn == null)
        {
            var exploreContainer = GamePrefabs.Instance.explorePointsContainer;
            locationItemForSpawn = exploreContainer;
        }

        if (spawnPoints == null)
        {
            var childesTransforms = locationItemForSpawn.GetComponentsInChildren<Transform>();
            // GetComponentsInChildren also returns the root's own Transform, which the loop skips
            // by starting at index 1 and writing to i - 1. By default, inactive children are not
            // included.
            spawnPoints = new Vector3[childesTransforms.Length - 1];

            for (int i = 1, childesLength = childesTransforms.Length; i < childesLength; i++)
            {
                spawnPoints[i-1] = childesTransforms[i].position;
            }
        }
    }

    public void SetUserPosition(IUser user)
    {
        var position = user.GetUserInfo().lastPosition.Value;
        var animal = user as Animal;

        if (animal != null)
        {
            animal.animalTransform.position = position;
        }
    }

    private void LoadUserInfo(IUser user)
    {
        // Example: with 5 saved profiles of which 2 are in use, 3 are available. A Random.value of
        // 0.7 or less generates a new profile; otherwise one of the 3 is reused. When none are
        // available, the threshold becomes 1, so a profile is always generated.
        var availableUserInfos = new List<UserInfo>(userInfosContainer.userInfos);
        availableUserInfos.RemoveAll(availableUserInfo => usingUserInfos.Contains(availableUserInfo));
        var generationPossibilityToCompare = generateUserInfoPossibility;
        if (availableUserInfos.Count == 0)
        {
            generationPossibilityToCompare = 1;
        }

        var userInfo = UnityEngine.Random.value <= generationPossibilityToCompare
            ? GenerateUserInfo()
            : availableUserInfos.RandomItem();

        user.SetUserInfo(userInfo);
        usingUserInfos.Add(userInfo);
    }

    private UserInfo GenerateUserInfo()
    {
        UserInfo newUserInfo = ScriptableObject.CreateInstance<UserInfo>();
        // Evaluates the curve at a uniform random point and truncates the result, so a curve value
        // of 4.8 gives level 4. Each new profile is added to the pool and saved right away, so the
        // pool grows with every generated profile.
        newUserInfo.level.Value = (int) levelDistributionCurve.Evaluate(UnityEngine.Random.value);
        newUserInfo.username.Value = NicknameGenerator.Generate();
        newUserInfo.selectedCustomize.Value = NicknameGenerator.GenerateCustomize(newUserInfo.level.Value);
        userInfosContainer.userInfos.Add(newUserInfo);
        userInfosContainer.Save();
        return newUserInfo;
    }

    public List<IUser> GetPlayersInBounds(Bounds bounds)
    {
        var boundsPlayers = new List<IUser>();
        foreach (var iUser in players)
        {
            var animal = iUser as Animal;
            // Only Animal players are tested, against the bounds of animal.cc.
            if (animal != null && bounds.Intersects(animal.cc.bounds))
            {
                boundsPlayers.Add(iUser);
            }
        }

        return boundsPlayers;
    }

    public void OnPlayerDeath(Health health, string s)
    {
        // Wipes the profile so that, when it is reused, ConnectUser treats it as level 0 at the
        // origin and leaves the bot at initialSpawnPoint. The profile stays in the pool and in
        // usingUserInfos.
        var user = health.animal as IUser;
        if (user == null) return;
        var userInfo = user.GetUserInfo();
        if (userInfo != null)
        {
            userInfo.lastPosition.Value = Vector3.zero;
            userInfo.username.Value = string.Empty;
            userInfo.xp.Value = 0;
            userInfo.level.Value = 0;

            userInfo.health = -1;
            userInfo.endurance = -1;
            userInfo.satiety = -1;
            userInfo.sleepinness = -1;
        }
    }
}
