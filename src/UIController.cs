/*
 * Drives the in-game HUD: money counters, mission text, a damage flash, a full-screen fade, the
 * enemy health bar and a set of per-sprite progress bars. Awake claims the static slot, swaps in
 * interface-specific widgets through SetInterface and initializes the map. Start creates the
 * progress-bar dictionary, initializes the UI modules and, in the scene named "game", subscribes
 * to player damage, attack and mission events. Each timed effect runs as a coroutine whose handle
 * is kept in a field, so a new request stops the old one before starting its own.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

using Animals.Missions;
using Animals.UI;
using System;
using TELLEREN;

public class UIController : MonoBehaviour
{
    static UIController instance;

    /// <summary>
    /// Searches the scene whenever the static field is empty, which covers both before any Awake
    /// has run and after OnDestroy has cleared it.
    /// </summary>
    public static UIController Instance{
        get{
            if (instance == null)
                instance = FindObjectOfType<UIController>();
            return instance;
        }
    }
        
    public Text[] moneyCounters;
    public LayoutGroup statsLayout;
    public LayoutGroup inGameProgressBarsContainer;
    public StatBar templateProgressBar;
    public Image fadeScreen;
    public Image damageFader;
    public Text missionInfo;
    public Text pauseMissionInfo;

    public MapController mapController;

    [Header("Animals")]
    public StatBar enemyHealthBar;
    public GameObject shopButton;
    public GameObject ControlButtons;

    [Header("AngryAnimals")]
    public RecordsPanel ingamePanel;
    public RecordsPanel losePanel;

    Health previousEnemy;

    [NonSerialized]
    Coroutine fadeCoroutine;
    [NonSerialized]
    Coroutine enemyHealthBarCoroutine;
    [NonSerialized]
    Coroutine missionInfoFadeCoroutine;
    [NonSerialized]
    Coroutine damageFadeCoroutine;
    Dictionary<Sprite, ProgressBar> progressBars;

    [SerializeField]
    private List<UIModule> UIModules = new List<UIModule>();

    public InterfaceChanger interfaceChanger;
    public List<InterfaceComponents> interfacesList;


    public void SetMoney(int money)
    {
        // The number is formatted once and the same text is written into every counter.
        var moneyText = money.ToString();
        foreach(var counter in moneyCounters)
        {
            counter.text = moneyText;
        }
    }

    public void SetControlButtons(bool isActive)
    {
        // Unity's object truth test skips the call when the field is unassigned or the object was
        // destroyed.
        if (ControlButtons)
        {
            ControlButtons.SetActive(isActive);
        }
    }
    #region Unity methods

    void Awake()
    {
        // The first controller to wake keeps the slot; a later one leaves it unchanged.
        if (instance == null)
            instance = this;

        if(interfaceChanger == null && InterfaceChanger.Instance!=null)
            interfaceChanger = InterfaceChanger.Instance;

        // SetInterface runs in Awake, so the swapped labels and bar template are in place before
        // Start and the event handlers use them.
        if (interfaceChanger != null)
            SetInterface(interfaceChanger.interfaceType);

        if (mapController != null)
            mapController.Initialize();
    }

    void Start()
    {
        // Created here rather than at declaration, so ShowProgress, ResetProgressBar and
        // ShowProgressBar depend on Start having run.
        progressBars = new Dictionary<Sprite, ProgressBar>();

        foreach (UIModule module in UIModules)
        {
            module.Initialize();
        }

        // Event wiring happens only in this scene; elsewhere the HUD widgets keep their scene
        // settings and no player events are subscribed.
        if (SceneManager.GetActiveScene().name.Equals("game"))
        {
            enemyHealthBar.gameObject.SetActive(false);
            ingamePanel.gameObject.SetActive(GameManager.Instance.IsAngryAnimal);
            losePanel.gameObject.SetActive(GameManager.Instance.IsAngryAnimal);

            var healthAbility = Player.Instance.GetAbility<Health>();
            if(healthAbility != null) healthAbility.Damaged += OnPlayerDamaged;
            // Outside the AngryAnimal mode the shop shows and each attack kind routes the hit
            // enemy to OnPlayerAttacked; the super and poison attacks are optional abilities.
            if(!GameManager.Instance.IsAngryAnimal)
            {
                shopButton.SetActive(true);
                var attackAbility = Player.Instance.GetAbility<AttackAbility>();
                attackAbility.Attacked += OnPlayerAttacks;
                var superAttackAbility = Player.Instance.GetAbility<SuperAttackAbility>();
                if(superAttackAbility != null) superAttackAbility.Attacked += OnPlayerSuperAttacks;
                var poisonAttackAbility = Player.Instance.GetAbility<PoisonAttack>();
                if(poisonAttackAbility != null) poisonAttackAbility.Attacked += OnPlayerPoisonAttacks;
                // Without mission mode the pause label is fixed text; with it, the current task is
                // shown at once and then again on every task change.
                if(!Singleton<MissionManager>.Instance.missionMode){
                    pauseMissionInfo.text = "Free play";
                } else {
                    OnTaskChanged(Mission.Instance.currentTask);
                    Mission.Instance.TaskChanged += OnTaskChanged;
                }
            } else {
                shopButton.SetActive(false);
                pauseMissionInfo.text = "Survive";
            }
        }
        
    }

    void OnDestroy()
    {
        // Clearing the slot lets Instance find a live controller later instead of handing out a
        // destroyed one.
        instance = null;
    }

    void OnTaskChanged(Task obj)
    {
        Instance.SetProgress(obj.Description, obj.neededProgress > 1 ? obj.currentProgress.ToString() + '/' + obj.neededProgress : string.Empty);
    }

    void Update()
    {
        // While an enemy-bar coroutine handle is held, the fill follows the last attacked enemy's
        // current health every frame.
        if (previousEnemy != null && enemyHealthBarCoroutine != null)
        {
            enemyHealthBar.fillAmount = previousEnemy.Value / previousEnemy.maxValue;
        }
    }
    #endregion
    public static T GetUIModule<T>() where T : UIModule
    {
        Type moduleType = typeof(T);
        // Returns the first module in list order whose type is T or derives from T, so asking for
        // a base type yields the first derived module.
        UIModule module = Instance.UIModules.Find(m => m.GetType() == moduleType || m.GetType().IsSubclassOf(moduleType));
        if (module == null)
        {
            return null;
        }
        return (T)module;
    }
    #region Angryness
    void OnPlayerDamaged(UnityEngine.Object source, Health health, string message)
    {
        // A new hit restarts the flash from full opacity instead of running two fades at once.
        if (damageFadeCoroutine != null) StopCoroutine(damageFadeCoroutine);
        damageFadeCoroutine = StartCoroutine(DamageFadeCoroutine());
    }

    IEnumerator DamageFadeCoroutine()
    {
        // Unscaled time lets the flash play while the time scale is zero. Alpha falls linearly
        // over 0.3 s; e.g. 0.15 s in, progress is 0.5 and alpha 0.5.
        float endTime = Time.unscaledTime + 0.3f;
        var fadeColor = Color.white;
        fadeColor.a = 1;
        while(endTime > Time.unscaledTime && fadeColor.a > 0) {
            var progress = (Time.unscaledTime - (endTime - 0.3f)) / 0.3f;
            fadeColor.a = 1 - progress;
            damageFader.color = fadeColor;
            yield return 0;
        }
        // Leaves the overlay fully transparent whatever the last frame reached.
        fadeColor.a = 0;
        damageFader.color = fadeColor;
        damageFadeCoroutine = null;
    }

    public void SetProgress(string _missionName, string _progress)
    {
        // Outside mission mode the call returns before touching either label.
        if(!Singleton<MissionManager>.Instance.missionMode) return;
        var currentTask = Mission.Instance.currentTask;
        // The label is rebuilt from the current task: a task at 2 of 5 shows its description, a
        // line break and "2/5"; a single-step task shows the description alone.
        if(currentTask.neededProgress > 1)
        {
            var progress = $"{currentTask.currentProgress}/{currentTask.neededProgress}";
            _missionName += "\n" + progress;
        }
        missionInfo.text = _missionName;
        pauseMissionInfo.text = _missionName;
        // Restarting the fade makes the new text fully visible for a fresh hold.
        if(missionInfoFadeCoroutine != null)
            StopCoroutine(missionInfoFadeCoroutine);
        missionInfoFadeCoroutine = StartCoroutine(MissionInfoFadeCoroutine());
    }

    IEnumerator MissionInfoFadeCoroutine()
    {
        Color color = Color.white;
        missionInfo.color = color;
        // WaitForSeconds counts scaled time, so this hold stretches with the time scale, while the
        // one-second fade after it runs on real time.
        yield return new WaitForSeconds(3);
        float t =  Time.realtimeSinceStartup;
        while(t + 1 > Time.realtimeSinceStartup)
        {
            // Alpha equals the seconds left in the fade, falling from 1 to 0; e.g. 0.25 s in,
            // alpha is 0.75.
            color.a = t + 1 - Time.realtimeSinceStartup;
            missionInfo.color = color;
            yield return 0;
        }
        color.a = 0;
        missionInfo.color = color;
        missionInfoFadeCoroutine = null;
    }
    #endregion

    #region Animals
    void OnPlayerAttacks(AttackAbility attack, Health enemyHealth)
    {
        OnPlayerAttacked(enemyHealth);
    }

    void OnPlayerSuperAttacks(SuperAttackAbility superAttack, Health enemyHealth)
    {
        OnPlayerAttacked(enemyHealth);
    }

    void OnPlayerPoisonAttacks(PoisonAttack poisonAttack, Health enemyHealth)
    {
        OnPlayerAttacked(enemyHealth);
    }

    void OnPlayerAttacked(Health enemyHealth)
    {
        // A hit that leaves the enemy at zero or below shows no bar.
        if (enemyHealth != null && enemyHealth.Value > 0)
        {
            // Non-boss enemies always get the bar; bosses get it only outside multiplayer.
            if(enemyHealth.GetAbility<BossAbility>() == null || !GameManager.Instance.IsMultiplayer)
            {
                if (enemyHealthBarCoroutine != null)
                    StopCoroutine(enemyHealthBarCoroutine);
                // A new target makes the fill jump straight to its ratio, e.g. 40 of 160 health
                // gives 0.25; the coroutine then shows the bar for 3 s.
                if (enemyHealth != previousEnemy)
                {
                    previousEnemy = enemyHealth;
                    enemyHealthBar.FillRaw(enemyHealth.Value / enemyHealth.maxValue);
                }
                enemyHealthBarCoroutine = StartCoroutine(ProgressCoroutine(enemyHealthBar, enemyHealth.Value / enemyHealth.maxValue, 3, false));
            }
        }
    }

    public void ShowProgress(Sprite sprite, float targetValue, float duration = 1f, bool ignoreTimeScale = false)
    {
        // For an existing bar, the running animation is stopped, and a hidden bar is moved to the
        // first sibling slot so it reappears at the top of its layout.
        if (progressBars.ContainsKey(sprite))
        {
            var bar = progressBars[sprite];
            if(progressBars[sprite].coroutine != null)
                StopCoroutine(progressBars[sprite].coroutine);
            if(!bar.bar.gameObject.activeInHierarchy)
            {
                var t = !bar.bar.disableParentObject ? bar.bar.transform : bar.bar.transform.parent;
                t.SetSiblingIndex(0);
            }
        }
        else
        {
            // A new bar goes into the in-game container with its fill already at the target.
            progressBars.Add(sprite, CreateProgressBar(sprite, targetValue, true));
            progressBars[sprite].bar.FillRaw(targetValue);
        }
        // Only values above 1 are capped, and only after a new bar was filled with the uncapped
        // value.
        if(targetValue > 1) targetValue = 1;
        progressBars[sprite].coroutine = StartCoroutine(ProgressCoroutine(progressBars[sprite].bar, targetValue, duration, ignoreTimeScale));
    }

    public ProgressBar CreateProgressBar(Sprite sprite, float targetValue, bool inGame)
    {
        // The template's parent is cloned so the bar's wrapper comes along; the inactive-children
        // search finds the bar even if the clone is disabled.
        var obj = Instantiate(templateProgressBar.transform.parent, inGame ? inGameProgressBarsContainer.transform: templateProgressBar.transform.parent.parent);
        var bar = obj.GetComponentInChildren<StatBar>(true);
            
        // Whichever object gets toggled, the bar or its parent when disableParentObject is set, is
        // moved to the first sibling slot.
        var t = (!bar.disableParentObject) ? bar.transform : bar.transform.parent;
        t.SetSiblingIndex(0);
        // The coroutine field starts empty; callers store the handle once they start an animation.
        var progressBar = new ProgressBar();
        progressBar.bar = bar;
        bar.FillRaw(targetValue);
        bar.icon.sprite = sprite;
        return progressBar;
    }

    public void ResetProgressBar(Sprite sprite, float value)
    {
        // Creates the bar if needed, stops any animation and sets the fill instantly, leaving
        // visibility as it is.
        if(!progressBars.ContainsKey(sprite))
        {
            progressBars.Add(sprite, CreateProgressBar(sprite, value, true));
        }
        if(progressBars[sprite].coroutine != null)
            StopCoroutine(progressBars[sprite].coroutine);
        progressBars[sprite].bar.FillRaw(value);
    }

    /// <summary>
    /// Bars made here sit beside the template rather than in the in-game container, and the fill is
    /// animated from startValue instead of jumping.
    /// </summary>
    public void ShowProgressBar(Sprite sprite, float startValue, float targetValue, float duration, bool ignoreTimeScale)
    {
        if (progressBars.ContainsKey(sprite))
        {
            if(progressBars[sprite].coroutine != null)
                StopCoroutine(progressBars[sprite].coroutine);
        }
        else
        {
            progressBars.Add(sprite, CreateProgressBar(sprite, startValue, inGame: false));
            progressBars[sprite].bar.icon.sprite = sprite;
            progressBars[sprite].bar.FillRaw(startValue);
        }
        if (targetValue > 1) targetValue = 1;
        progressBars[sprite].coroutine = StartCoroutine(ProgressBarCoroutine(progressBars[sprite].bar, startValue, targetValue, duration, ignoreTimeScale));
    }
    #endregion

    #region AngryAnimals
    public void UpdateRecords(int meters, int killedAnaimals, int spawnedAnimals)
    {
        ingamePanel.Set(meters, killedAnaimals, spawnedAnimals);
    }

    public void ShowTotalRecords(int meters, int killedAnaimals, int spawnedAnimals, int reward)
    {
        losePanel.Set(meters, killedAnaimals, spawnedAnimals, reward);
    }
    #endregion

    #region Both
    /// <summary>
    /// Per-interface replacement widgets; SetInterface copies only the ones an entry actually sets.
    /// </summary>
    [Serializable]
    public class InterfaceComponents
    {
        public InterfaceTypes interfaceType;

        public LayoutGroup statsLayout;
        public LayoutGroup inGameProgressBarsContainer;
        public StatBar templateProgressBar;
        public Text[] moneyCounters;

        public Text missionInfo;
        public Text pauseMissionInfo;
    }

    /// <summary>
    /// Pairs a bar with its running coroutine so a later request can stop it.
    /// </summary>
    public class ProgressBar
    {
        public StatBar bar;
        public Coroutine coroutine;
    }


    /// <summary>
    /// Sets the fill at once, keeps the bar visible for the duration on scaled or real time, then
    /// hides it; the bar's parent is activated even when only the bar itself is toggled.
    /// </summary>
    IEnumerator ProgressCoroutine(StatBar bar, float targetValue, float duration, bool ignoreTimeScale)
    {
        if(bar.disableParentObject) bar.transform.parent.gameObject.SetActive(true);
        else bar.gameObject.SetActive(true);
        float t = !ignoreTimeScale ? Time.time : Time.realtimeSinceStartup;
        bar.transform.parent.gameObject.SetActive(true);
        bar.fillAmount = targetValue;
        if(ignoreTimeScale)
        {
            while(t + duration > Time.realtimeSinceStartup)
            {
                yield return 0;
            }
        }
        else
        {
            yield return new WaitForSeconds(duration);
        }
        if(bar.disableParentObject) bar.transform.parent.gameObject.SetActive(false);
        else bar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills linearly between the two values; e.g. from 0.2 to 0.6 over 2 s, after 1 s the fill is
    /// 0.4. The bar then stays up one more second before its parent is hidden.
    /// </summary>
    IEnumerator ProgressBarCoroutine(StatBar bar, float startValue, float targetValue, float duration = 2, bool ignoreTimeScale = false)
    {
        float t = !ignoreTimeScale ? Time.time : Time.realtimeSinceStartup;
        bar.transform.parent.gameObject.SetActive(true);
        while(t + duration > (!ignoreTimeScale ? Time.time : Time.realtimeSinceStartup))
        {
            float currentTime = !ignoreTimeScale ? Time.time : Time.realtimeSinceStartup;
            float timeProgress = (currentTime - t) / duration;
            float progress = startValue + (targetValue - startValue) * timeProgress;
            bar.fillAmount = progress;
            yield return 0;
        }
        while(t + duration + 1 > (!ignoreTimeScale ? Time.time : Time.realtimeSinceStartup))
        {
            yield return 0;
        }
        bar.transform.parent.gameObject.SetActive(false);
    }

#region Fading
    public void FadeTo(Color color, float duration)
    {
        // Stopping the running fade makes the new one start from the screen's current color.
        if(fadeCoroutine != null) StopCoroutine(fadeCoroutine);
        fadeCoroutine = StartCoroutine(FadeCoroutine(color, duration));
    }

    IEnumerator FadeCoroutine(Color color, float duration)
    {
        // Interpolates from the color at the start, on real time so fades run while paused; with a
        // duration of zero the loop is skipped and the target color is set at once.
        Color originColor = fadeScreen.color;
        float t = Time.realtimeSinceStartup;
        while(t + duration > Time.realtimeSinceStartup)
        {
            float progress = (Time.realtimeSinceStartup - t) / duration;
            fadeScreen.color = Color.Lerp(originColor, color, progress);
            yield return 0;
        }
        fadeScreen.color = color;
        fadeCoroutine = null;
    }
    #endregion
    #endregion
   
    /// <summary>
    /// Only the first matching entry is used, and only its non-empty fields replace the current
    /// ones; an empty counter array or a null reference keeps the existing value.
    /// </summary>
    private void SetInterface(InterfaceTypes interfaceType)
    {
        foreach(var inters in interfacesList)
        {
            if(inters.interfaceType == interfaceType)
            {
                if(inters.moneyCounters.Length > 0)
                    moneyCounters = inters.moneyCounters;
                if(inters.statsLayout != null)
                    statsLayout = inters.statsLayout;
                if(inters.inGameProgressBarsContainer != null)
                    inGameProgressBarsContainer = inters.inGameProgressBarsContainer;
                if (inters.missionInfo != null)
                    missionInfo = inters.missionInfo;
                if(inters.pauseMissionInfo != null)
                    pauseMissionInfo = inters.pauseMissionInfo;
                if(inters.templateProgressBar != null)
                    templateProgressBar = inters.templateProgressBar;

                break;
            }
        }
    }
}
