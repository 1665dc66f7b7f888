/*
 * Runs a multiplayer boss raid. A user who enters the participants trigger is asked to join. A
 * living user who accepts is moved onto a ring around the players point, and the first acceptance
 * sends requests to every other user. Once enough users have joined, a countdown coroutine runs
 * and then the boss spawns; the boss dying, every participant dying, or too few users accepting
 * ends the raid and clears its lists. Status changes go through the Status setter, which calls
 * OnStateChanged only when the value changes and StatusChanged has a subscriber.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class BossRaid : MonoBehaviour
{
    /// <summary>
    /// Set in Awake only when the raid is kept, so it is not assigned in single-player.
    /// </summary>
    private static BossRaid instance;

    public enum RaidStatus
    {
        None,
        RequestSended,
        Countdown,
        Fight,
        Ended,
    }

    [SerializeField]
    private RaidStatus status;
    public GameObject wallCollidersGameObject;
    public Collider participantsCollider;
    public Transform bossPointTransform;
    /// <summary>
    /// Number of accepted participants at which CheckRequests starts the countdown.
    /// </summary>
    public int minParticipantsCount = 3;
    /// <summary>
    /// Users who accepted while alive; OnParticipantDeath removes them, and an empty list ends the
    /// raid.
    /// </summary>
    public List<IUser> participantsList = new List<IUser>();
    /// <summary>
    /// Users asked by SendRequests who have not replied yet; the raid cannot abort in RequestSended
    /// while this list holds anyone.
    /// </summary>
    public List<IUser> awaitedPlayersList = new List<IUser>();
    public float positionsRadius = 5f;
    public Transform playersPointTransform;

    [HideInInspector]
    public int countdown;
    public int countdownStartTime = 10;
    private Coroutine countdownCoroutine;
    /// <summary>
    /// Where each teleported animal stood before the raid. Only the first position is kept, and
    /// TeleportParticipantsBack uses it on abort.
    /// </summary>
    private readonly Dictionary<Animal, Vector3> teleportedPositionsDictionary = new Dictionary<Animal, Vector3>();

    public static BossRaid Instance
    {
        get
        {
            return instance;
        }
    }

    public RaidStatus Status
    {
        get
        {
            return status;
        }
        set
        {
            var oldStatus = status;
            status = value;
            if (oldStatus != value && StatusChanged != null)
            {
                OnStateChanged();
            }
        }
    }

    public Bot boss
    {
        get;
        private set;
    }

    public event Action<BossRaid> StatusChanged;


    private void Awake()
    {
        // A missing key defaults to 1, so the raid runs unless the preference was stored as 0.
        if (PlayerPrefs.GetInt("IsMultiplayer", 1) == 0)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        var mapMarkCreater = gameObject.AddComponent<MapMarkCreater>();
        mapMarkCreater.ObjectType = LegendPointType.EpicBattle;
        // AddTo ties the subscription to this component, so it ends when the component is
        // destroyed.
        participantsCollider.OnTriggerEnterAsObservable().Subscribe(AddInTriggerUser).AddTo(this);
        // Sets the walls to match the starting status, since the setter is not used here.
        CheckColliders();
    }

    private void OnStateChanged()
    {
        CheckColliders();
        Debug.Log("Raid status is \"" + Status + "\" now");
        if (StatusChanged != null)
        {
            StatusChanged(this);
        }
    }

    private void CheckColliders()
    {
        wallCollidersGameObject.SetActive(Status == RaidStatus.Fight || Status == RaidStatus.Countdown);
    }

    /// <summary>
    /// Unsubscribes after ending, so the handler runs once per boss.
    /// </summary>
    private void OnBossDeath(Health health, string s)
    {
        EndRaid();
        health.Death -= OnBossDeath;
    }

    private void EndRaid()
    {
        // Only RequestSended, Countdown and Fight have an ending path; any other status is forced
        // to Ended and then throws, so ResetRaid is skipped on that path.
        switch (Status)
        {
            case RaidStatus.RequestSended:
                // Aborts only when nobody is still awaited and too few accepted. For example, with
                // a minimum of 3, two accepted and none awaited aborts, while two accepted and one
                // still awaited keeps waiting.
                if (awaitedPlayersList.Count == 0 && participantsList.Count < minParticipantsCount)
                {
                    Debug.Log("Abort raid");
                    TeleportParticipantsBack();
                    Status = RaidStatus.Ended;
                }
                break;
            case RaidStatus.Countdown:
                // Too few are left before the boss comes: the countdown stops and the raid aborts.
                if (countdownCoroutine != null)
                {
                    StopCoroutine(countdownCoroutine);
                    countdownCoroutine = null;
                }
                Debug.Log("Abort raid");
                TeleportParticipantsBack();
                Status = RaidStatus.Ended;
                break;
            case RaidStatus.Fight:
                // Reached either from boss death with survivors (win) or from OnParticipantDeath
                // once the last participant dies (lose).
                if (participantsList.Count > 0)
                {
                    Status = RaidStatus.Ended;
                    Debug.Log("Win raid");
                }
                else
                {
                    Status = RaidStatus.Ended;
                    Debug.Log("Lose raid");
                }
                break;
            default:
                Status = RaidStatus.Ended;
                throw new NotSupportedException("How dare you (" + Status + ")");
        }
        ResetRaid();
    }

    private void ResetRaid()
    {
        // Clearing the saved positions here means a later abort returns only the animals
        // teleported in the new raid.
        teleportedPositionsDictionary.Clear();
        participantsList.Clear();
        awaitedPlayersList.Clear();
    }

    private void TeleportParticipantsBack()
    {
        foreach (var teleportedPosition in teleportedPositionsDictionary)
        {
            var animal = teleportedPosition.Key;
            // Skips animals destroyed since they were teleported.
            if (animal != null)
            {
                animal.animalTransform.position = teleportedPosition.Value;
            }
        }
    }

    private void AddInTriggerUser(Collider collider)
    {
        var animal = collider.GetComponent<Animal>();
        // Only Animal components that also implement IUser can take part.
        if (animal && animal is IUser)
        {
            var user = animal as IUser;
            if (!participantsList.Contains(user))
            {
                // The user is asked with itself as the requester; its reply arrives through
                // GetRequestReply.
                user.AddReplyRaidRequestCallback(GetRequestReply);
                user.RequestRaid(user);
                // Moves to RequestSended only when no other requests are pending.
                if (awaitedPlayersList.Count == 0)
                {
                    Status = RaidStatus.RequestSended;
                }
            }
        }
    }

    private void SendRequests(IUser requester)
    {
        // Every active Animal in the scene that implements IUser, except the requester, is added
        // to the awaited list and asked.
        var animals = FindObjectsOfType<Animal>();
        for (var i = 0; i < animals.Length; i++)
        {
            if (animals[i] is IUser)
            {
                var iUser = animals[i] as IUser;
                if (iUser != requester)
                {
                    awaitedPlayersList.Add(iUser);
                    iUser.AddReplyRaidRequestCallback(GetRequestReply);
                    iUser.RequestRaid(requester);
                }
            }
        }
    }

    private void GetRequestReply(IUser replier, bool reply)
    {
        // An answer that comes once the fight has begun or the raid is over is too late.
        if (Status == RaidStatus.Fight || Status == RaidStatus.Ended) return;
        // Remove first so CheckRequests sees this reply as answered whether it was accept or
        // decline; a dead user's yes counts as a no.
        awaitedPlayersList.Remove(replier);
        if (reply && (replier as Animal).GetAbility<Health>().Value > 0)
        {
            AddParticipant(replier);
            // Only the first acceptance fans out to everyone else, so the broadcast happens once
            // per raid.
            if (participantsList.Count == 1)
            {
                if (participantsList[0] is Player)
                {
                }
                SendRequests(replier);
            }
        }
        CheckRequests();
    }

    private void StartRaid()
    {
        boss = Instantiate(GamePrefabs.Prefabs.bossPrefab, bossPointTransform.position, bossPointTransform.rotation);
        // OnBossDeath unsubscribes itself, so the raid ends once when the boss dies.
        boss.GetAbility<Health>().Death += OnBossDeath;
        Status = RaidStatus.Fight;
    }

    private void CheckRequests()
    {
        // Drops null entries before counting who is still awaited.
        awaitedPlayersList.RemoveAll((IUser search) => search == null);
        // Example with a minimum of 3 and four users asked: if two accept and two decline,
        // participants is 2 and awaited is 0, so EndRaid runs; if a third accepts instead, the
        // countdown starts.
        if (participantsList.Count >= minParticipantsCount)
        {
            // This guard keeps a later acceptance from starting a second countdown.
            if (countdownCoroutine == null)
            {
                countdownCoroutine = StartCoroutine(Countdown());
            }
        }
        else if (awaitedPlayersList.Count == 0)
        {
            // Nobody is left to answer and there are still too few participants, so any countdown
            // stops and the raid ends, aborting from RequestSended.
            if (countdownCoroutine != null)
            {
                StopCoroutine(countdownCoroutine);
                countdownCoroutine = null;
            }
            EndRaid();
        }
    }

    private void AddParticipant(IUser user)
    {
        if (!participantsList.Contains(user))
        {
            participantsList.Add(user);
            var animal = user as Animal;
            // OnParticipantDeath unsubscribes itself when it fires.
            animal.GetAbility<Health>().Death += OnParticipantDeath;
            TeleportToRaid(animal);
        }
    }

    private void TeleportToRaid(Animal animal)
    {
        // Divides the circle into 30 slots of about 0.209 radians each.
        var iterationStep = 2f * Mathf.PI / 30f;
        if (!teleportedPositionsDictionary.ContainsKey(animal))
        {
            teleportedPositionsDictionary.Add(animal, animal.animalTransform.position);
        }
        // The slot index is the participant count after adding. For example, the first participant
        // gets angle 0.209 and offset (0.978, 0, 0.208) times radius 5, about (4.89, 0, 1.04). A
        // 31st participant lands on slot 1 again.
        var positionModificator = new Vector3(Mathf.Cos(iterationStep * participantsList.Count), 0, Mathf.Sin(iterationStep * participantsList.Count));
        if (animal is Player)
        {
            // For a Player, forces loading of a 50-unit box around the destination before moving
            // there.
            LocationManager.Instance.ForceLoadBounds(new Bounds(playersPointTransform.position + positionModificator * positionsRadius, Vector3.one * 50f));
        }
        animal.animalTransform.position = playersPointTransform.position + positionModificator * positionsRadius;
        // Turns the animal to face the ring center.
        animal.animalTransform.LookAt(playersPointTransform);
    }

    private void OnParticipantDeath(Health health, string s)
    {
        health.Death -= OnParticipantDeath;
        var participant = health.animal as IUser;
        if (participant != null)
        {
            // Deaths of users already removed, for example after a reset, leave the raid alone.
            if (participantsList.Remove(participant))
            {
                // The raid ends only when the last participant dies; the others fight on.
                if (participantsList.Count == 0)
                {
                    EndRaid();
                }
            }
        }
    }

    private IEnumerator Countdown()
    {
        // With countdownStartTime 10 this waits ten one-second steps, about ten seconds, before
        // StartRaid; a value of zero or less starts the fight at once.
        countdown = countdownStartTime;
        Status = RaidStatus.Countdown;
        while (countdown > 0)
        {
            yield return new WaitForSeconds(1f);
            countdown--;
        }
        StartRaid();
        // Cleared so that CheckRequests can start a new countdown later.
        countdownCoroutine = null;
    }
}
