/*
 * Reacts to the player's damage and deaths for ad timing. Instance finds an existing AdsControl or
 * creates one on a new GameObject. In Awake, the first instance is kept and any later duplicate
 * deactivates its own GameObject. Start subscribes to the player's Health, so Player.Instance must
 * exist by then. Damage holds interval ads for the configured "playerDamaged" delay, and deaths
 * advance a loss counter.
 */
using System;
using UnityEngine;

public class AdsControl : MonoBehaviour
{
    private int countPauses = 0;
    private int countUpgrades = 0;
    private static AdsControl _instance;
    private float startUnscaledTime;
    public static float lastFreeModeAds;
    private Health playerHealth;

    [Header("Использовать рекламу с условием по последнему урону")]
    [SerializeField]
    private bool useLastDamageAds = true;

    [SerializeField]
    private bool freeModeOnly = true;

    [Header("Использовать рекламу 'Каждый K проигрыш (но, если уровень длится дольше N секунд - показ по окончанию, независимо от этой схемы)'")]
    [SerializeField]
    private bool everyNLose = true;

    [SerializeField]
    private int requiredKLoseCount = 2;

    [SerializeField]
    private float secondsN = 180f;

    private int CountWinLose
    {
        // Stored in PlayerPrefs, so the count persists between sessions; a missing key reads as 0.
        get {return PlayerPrefs.GetInt("countWinLose");}
        set {PlayerPrefs.SetInt("countWinLose", value);}
    }

    public static AdsControl Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AdsControl>();
                if (_instance == null)
                    _instance = new GameObject("AdsControl", typeof(AdsControl)).GetComponent<AdsControl>();
            }
            return _instance;
        }
    }
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            gameObject.SetActive(false);
        }

        // Each instance's Awake overwrites this static timestamp, including a duplicate's.
        lastFreeModeAds = Time.realtimeSinceStartup;
    }

    void Start()
    {
        startUnscaledTime = Time.unscaledTime;

        playerHealth = Player.Instance.GetAbility<Health>();

        var health = Player.Instance.GetAbility<Health>();
        health.Death += OnPlayerDeath;
        health.Damaged += OnPlayerDamaged;
    }

    private void OnPlayerDamaged(UnityEngine.Object arg1, Health arg2, string arg3)
    {
        AdsManager.Instance.HoldIntervalAdsForSeconds(AdsConfig.GetDelay("playerDamaged", false));
    }

    private void OnPlayerDeath(Health health, string source)
    {
        if (everyNLose)
        {
            CountWinLose += 1;
            // With requiredKLoseCount 2, the first death stores 1 and 1+1>2 is false, so it is
            // kept. The second death stores 2, and 3>2 resets it to 0. It also resets once more
            // than secondsN unscaled seconds have passed since Start.
            if (Time.unscaledTime - startUnscaledTime > secondsN || CountWinLose + 1 > requiredKLoseCount)
            {
                CountWinLose = 0;
            }
        }

        try {
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }
}
