/*
 * A persistent cheats object whose single instance survives scene loads. It collects Unity log
 * messages into a static list and shows them on a text panel, filtered by type. It starts inactive
 * and is switched on by EnableCheats, which TapEnableCheats calls after enough alternating taps.
 * On each scene load while active, it binds every stat bar under the UI stats layout to the
 * matching player stat ability, so tapping a bar fills that stat. Opening the panel pauses time;
 * closing restores the earlier time scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Animals.Missions;
using GameLogic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Cheats : MonoBehaviour
{
    /// <summary>
    /// One captured message, stored exactly as Application.logMessageReceived delivers it.
    /// </summary>
    private class Log
    {
        public string condition;
        public string stackTrace;
        public LogType type;
        public Log(string condition, string stackTrace, LogType type)
        {
            this.condition = condition;
            this.stackTrace = stackTrace;
            this.type = type;
        }
    }

    /// <summary>
    /// Pairs one stat ability with its bar and button; ClickCheat sets the ability to its maximum.
    /// </summary>
    public class StatAbilityCheat
    {
        public StatAbility ability;
        public StatBar bar;
        public Button button;
        public StatAbilityCheat(StatAbility ability, StatBar bar, Button button)
        {
            this.ability = ability;
            this.bar = bar;
            this.button = button;
        }

        public void ClickCheat()
        {
            ability.Value = ability.maxValue;
        }
    }

    private static Cheats instance;

    /// <summary>
    /// Static and created by the first message, so it is shared by all instances and stays null
    /// until something is logged.
    /// </summary>
    private static List<Log> log;

    public bool collectLogs;
    public GameObject[] logPanels;
    public Text logText;
    public bool showErrors;
    public bool showAssert;
    public bool showWarnings;
    public bool showLogs;
    public bool showExceptions;


    internal List<StatAbilityCheat> statCheats;

    public GameObject cheatsPanel;
    public Image enableCheatsPanelButton;
    private int tapCount;
    public int neededTaps = 10;
    private float onOpenTimescale;

    /// <summary>
    /// Found lazily with FindObjectOfType when cheats are built in. When they are not, an existing
    /// instance's object is destroyed and null is returned.
    /// </summary>
    public static Cheats Instance
    {
        get
        {
            if (BuildConfig.cheats && instance == null)
                instance = FindObjectOfType<Cheats>();

            if (!BuildConfig.cheats && instance != null)
            {
                Destroy(instance.gameObject);
                return null;
            }

            return instance;
        }
    }
    public bool CheatsActive { get; private set; }

    public static void Test()
    {
    }

    /// <summary>
    /// Only the first instance registers; any later copy destroys itself, so the log handler is
    /// added once.
    /// </summary>
    private void Awake()
    {               
        if(!DebugSettings.cheats)
        {
            Destroy(gameObject);
            return;
        }

        if (instance != this)
        {
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            if (collectLogs)            
                Application.logMessageReceived += OnMessageReceived;            

            // Deactivated after hooking the log, so messages are still collected while hidden, but
            // OnSceneLoaded returns early until EnableCheats runs.
            gameObject.SetActive(false);
            instance = this;
        }

        DontDestroyOnLoad(gameObject);

        foreach(var l in logPanels)
        {
            if (l != null)
                l.SetActive(collectLogs);
        }


        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Rebuilds statCheats from scratch. Bars with no matching ability are dropped; each matched
    /// bar with a Button gets it enabled and wired to fill its stat. Example: three bars, two
    /// matched, give two cheats.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (gameObject.activeInHierarchy == false)
            return;

        if (BuildConfig.cheats && gameObject.activeSelf && UIController.Instance != null)
        {
            var layout = UIController.Instance.statsLayout;
            if (layout != null)
            {
                statCheats = new List<StatAbilityCheat>();
                var bars = new List<StatBar>(layout.GetComponentsInChildren<StatBar>(true));
                var abilities = Player.Instance.GetAbilities<StatAbility>();
                // Consumes the list from the front; every pass removes bars[0], so there is one
                // pass per bar.
                while (bars.Count > 0)
                {
                    var abil = abilities.Find(o => o.statBar == bars[0]);
                    if (abil == null)
                    {
                        bars.RemoveAt(0);
                        continue;
                    }
                    var button = bars[0].GetComponent<Button>();
                    var cheat = new StatAbilityCheat(abil, bars[0], button);
                    if (button != null)
                    {
                        button.enabled = true;
                        button.onClick.AddListener(cheat.ClickCheat);
                    }
                    statCheats.Add(cheat);
                    bars.RemoveAt(0);
                }
            }
        }
    }

    void OnShowAds()
    {
        enableCheatsPanelButton.StartCoroutine(OnShowAdsCoroutine());
    }

    /// <summary>
    /// Fades the button from white to black, both at 0.7 alpha, over about π seconds. As t falls
    /// from π to 0, cos goes from -1 to 1, so the lerp factor goes from 0 to 1. Unscaled time keeps
    /// it running while the game is paused. The coroutine is started on the Image, not on this
    /// object, so it can run while the cheats object is inactive.
    /// </summary>
    IEnumerator OnShowAdsCoroutine()
    {
        float t = Mathf.PI;
        Color c0 = Color.white, c1 = Color.black;
        c0.a = c1.a = 0.7f;
        while (t >= 0)
        {
            enableCheatsPanelButton.color = Color.Lerp(c0, c1, (Mathf.Cos(t) + 1) * 0.5f);
            t -= Time.unscaledDeltaTime;
            yield return 0;
        }
    }

    private void OnDestroy()
    {
        if (collectLogs)
            Application.logMessageReceived -= OnMessageReceived;
    }

    /// <summary>
    /// Every message is stored whatever the filters say. Filtering happens only when the text is
    /// rebuilt, which here happens only while the text is visible.
    /// </summary>
    private void OnMessageReceived(string condition, string stackTrace, LogType type)
    {
        if (log == null)
            log = new List<Log>();

        log.Add(new Log(condition, stackTrace, type));

        if (logText.gameObject.activeInHierarchy)
            UpdateLogText();
    }

    private void UpdateLogText()
    {
        // Rebuilt from empty each time, so toggling any filter redraws the whole panel.
        logText.text = string.Empty;

        if (log == null)
            return;

        // Shows at most 20 records, newest first. printCount is one more than the number shown,
        // and p walks back over every record, shown or filtered. Example: 5 records, only errors
        // shown, 2 of them errors: p visits all 5, and printCount ends at 3.
        int printCount = 1;
        int p = 0;
        while (printCount <= 20 && log.Count - printCount >= 0 && p < log.Count)
        {
            p++;
            var logRecord = log[log.Count - p];
            switch (logRecord.type)
            {
                case LogType.Assert:
                    if (showAssert)
                    {
                        AddLogText(logRecord);
                        printCount++;
                    }
                    break;

                case LogType.Error:
                    if (showErrors)
                    {
                        AddLogText(logRecord);
                        printCount++;
                    }
                    break;

                case LogType.Exception:
                    if (showExceptions)
                    {
                        AddLogText(logRecord);
                        printCount++;
                    }
                    break;

                case LogType.Log:
                    if (showLogs)
                    {
                        AddLogText(logRecord);
                        printCount++;
                    }
                    break;

                case LogType.Warning:
                    if (showWarnings)
                    {
                        AddLogText(logRecord);
                        printCount++;
                    }
                    break;
            }
        }
    }

    public void ChangeErrorValue(bool value)
    {
        showErrors = value;
        UpdateLogText();
    }

    public void ChangeAssertsValue(bool value)
    {
        showAssert = value;
        UpdateLogText();
    }

    public void ChangeWarningsValue(bool value)
    {
        showWarnings = value;
        UpdateLogText();
    }

    public void ChangeLogsValue(bool value)
    {
        showLogs = value;
        UpdateLogText();
    }

    public void ChangeExceptionsValue(bool value)
    {
        showExceptions = value;
        UpdateLogText();
    }

    private void AddLogText(Log logRecord)
    {
        logText.text += logRecord.type.ToString().ToUpper() + ": " + logRecord.condition + "\n<size=18>" + logRecord.stackTrace + "</size>\n";
    }

    /// <summary>
    /// The time scale is saved only on open, so closing restores the scale from before the panel
    /// opened. Closing without a prior open sets it to the field's initial 0.
    /// </summary>
    public void OpenPanel(bool open)
    {
        if (open)
            onOpenTimescale = Time.timeScale;
        Time.timeScale = (open) ? 0 : onOpenTimescale;
        if (collectLogs)
            UpdateLogText();
        cheatsPanel.SetActive(open);
    }

    public void EnableCheats()
    {
        CheatsActive = true;
        gameObject.SetActive(true);
    }

    public void DisableCheats()
    {
        gameObject.SetActive(false);
    }

    private bool prevTap;
	/// <summary>
	/// Only taps that switch side count, so alternating left and right reaches neededTaps while
	/// repeats on one side are ignored. Because prevTap starts false, a first tap counts only if it
	/// is left. The count resets once cheats are enabled.
	/// </summary>
	public void TapEnableCheats(bool left)
    {
        if(left != prevTap)
        {
			if (++tapCount >= neededTaps)
            {
                tapCount = 0;
                EnableCheats();
            }
        }

        prevTap = left;
    }

    public void AddMoney(int count)
    {
		GameManager.Instance.AddMoney(count);
    }    

	/// <summary>
	/// Wipes preferences and saved data, then loads the first scene in the build, so the game
	/// restarts with no stored progress.
	/// </summary>
	public void ClearPlayerPrefs()
	{
		PlayerPrefs.DeleteAll();
		SaveManager.ClearData();
		SceneManager.LoadScene(0);
	}

	public void CompleteTask()
	{
		if (Mission.Instance != null) {
			Task prev = Mission.Instance.currentTask;
			// Keeps adding a huge amount of progress and reporting it until the mission moves to
			// another task, for at most 100 rounds.
			for (int i = 0; i < 100; i++) { //puts a stopper
				if (Mission.Instance.currentTask != prev)
					break;
				Mission.Instance.currentTask.currentProgress += 100 * 10000;
				Mission.Progress (Mission.Instance.currentTask.GetType ());
			}
		}
	}

	public void ProgressTask(){
		if (Mission.Instance != null) {
			Mission.Instance.currentTask.currentProgress += 1;
			Mission.Progress (Mission.Instance.currentTask.GetType ());
		}
	}

	/// <summary>
	/// Acts only in the scene named "game" and when the player's health is exactly 0. It then hides
	/// the cheats and sets time back to normal speed, overriding a pause from OpenPanel.
	/// </summary>
	public void Totem(){

		if (GameManager.Instance != null) {
			if (SceneManager.GetActiveScene ().name.Equals ("game")) {
				if (Player.Instance.GetAbility<Health> ().Value == 0) {
					GameManager.Instance.Resurrect ();
					DisableCheats ();
					Time.timeScale = 1;
				}
			}
		}

	}
}
