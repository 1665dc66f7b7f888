using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One per scene. In the menu it leads through the menu panels and starts the chosen mode; in the
/// game scene it switches the game states and their panels, pausing single player behind menus.
/// Holds the money (PlayerPrefs "money") and the mode flags.
/// </summary>
public class GameManager : MonoBehaviour
{
	public enum GameState
	{
		Game,
		Pause,
		Map,
		Shop,
		Tutorial,
		Nickname,
		Win,
		Lose,
		ConnectFailed
	}

	static GameManager instance;

	public static GameManager Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<GameManager>();
			return instance;
		}
	}

	/// <summary>
	/// The cloud balance table of this project; null without settings.
	/// </summary>
	public static string balanceSheetId
	{
		get
		{
			var manager = Instance;
			return manager != null && manager.settings != null ? manager.settings.cloudId : null;
		}
	}

	public GameManagerSettings settings;

	[Header("Menu")]
	public GameObject[] menuPanels;

	[Header("Game")]
	public GameObject gamePanel;
	public GameObject pausePanel;
	public GameObject mapPanel;
	public GameObject shopPanel;
	public GameObject tutorialPanel;
	public GameObject nicknamePanel;
	public GameObject winPanel;
	public GameObject losePanel;
	public GameObject connectFailedPanel;
	public Transform mapMarksContainer;

	[Header("Info")]
	public GameObject infoPanel;
	public Text infoText;
	public float infoDuration = 3;

	[System.NonSerialized] public GameState state;

	int currentMenuPanel;
	Coroutine infoCoroutine;

	public int Money
	{
		get { return PlayerPrefs.GetInt("money"); }
		private set
		{
			PlayerPrefs.SetInt("money", value);
			if (UIController.Instance != null)
				UIController.Instance.SetMoney(value);
		}
	}

	// Menu choice; an unset key means multiplayer, as everywhere the key is read.
	public bool IsMultiplayer
	{
		get { return PlayerPrefs.GetInt("IsMultiplayer", 1) != 0; }
	}

	public bool IsAngryAnimal
	{
		get { return settings != null && settings.isAngryAnimal; }
	}

	public bool isAlternativeUI
	{
		get { return InterfaceChanger.Instance != null && InterfaceChanger.Instance.interfaceType == InterfaceTypes.Alternative; }
	}

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	void Start()
	{
		if (UIController.Instance != null)
			UIController.Instance.SetMoney(Money);
		if (infoPanel != null)
			infoPanel.SetActive(false);
		// The shop is set up at the start, so the player wears the saved skin before it is opened.
		var shop = shopPanel != null ? shopPanel.GetComponentInChildren<ShopController>(true) : null;
		if (shop != null)
			shop.Initialize();

		bool inGame = SceneManager.GetActiveScene().name.Contains("game");
		if (settings != null)
			SoundManager.PlayMusic(inGame ? settings.inGameMusic : settings.inMenuMusic);

		if (!inGame)
		{
			if (menuPanels != null && menuPanels.Length > 0)
				ShowMenuPanel(0);
			return;
		}

		// Online players need a name before they play.
		var nickname = nicknamePanel != null ? nicknamePanel.GetComponentInChildren<NicknamePanel>(true) : null;
		if (IsMultiplayer && nickname != null && Player.Instance != null)
		{
			nickname.Initialize();
			if (nickname.needToAssign)
			{
				SetGameState(GameState.Nickname);
				return;
			}
		}
		// The tutorial is shown until it has been finished once.
		bool tutorial = tutorialPanel != null && PlayerPrefs.GetInt("tutorialPassed") == 0;
		SetGameState(tutorial ? GameState.Tutorial : GameState.Game);
	}

	#region Money
	public void AddMoney(int count)
	{
		Money += count;
	}

	/// <summary>
	/// Takes the price and returns true only when the money covers it.
	/// </summary>
	public bool Buy(int price)
	{
		if (price > Money)
			return false;
		Money -= price;
		return true;
	}
	#endregion

	#region States
	/// <summary>
	/// Shows the panels of the state and hides the others. Single player stops the world behind
	/// pause, shop, win, lose and nickname; an online room never stops. The tutorial manages the
	/// time scale itself.
	/// </summary>
	public void SetGameState(GameState newState)
	{
		// Set first: panels enabled below (the tutorial) read it.
		state = newState;

		if (newState != GameState.Tutorial)
			Time.timeScale = !IsMultiplayer && StopsWorld(newState) ? 0 : 1;

		if (newState == GameState.Shop && shopPanel != null)
		{
			// The shop must be initialized before its panel is enabled.
			var shop = shopPanel.GetComponentInChildren<ShopController>(true);
			if (shop != null)
				shop.Initialize();
		}

		GameObject statePanel = PanelOf(newState);
		foreach (GameState s in System.Enum.GetValues(typeof(GameState)))
		{
			var panel = PanelOf(s);
			if (panel != null && panel != statePanel)
				panel.SetActive(false);
		}
		if (statePanel != null)
			statePanel.SetActive(true);

		if (newState == GameState.Map && MapController.Instance != null)
			MapController.Instance.OnOpen();
	}

	static bool StopsWorld(GameState s)
	{
		return s == GameState.Pause || s == GameState.Shop || s == GameState.Win || s == GameState.Lose || s == GameState.Nickname;
	}

	GameObject PanelOf(GameState s)
	{
		switch (s)
		{
			case GameState.Game: return gamePanel;
			case GameState.Pause: return pausePanel;
			case GameState.Map: return mapPanel;
			case GameState.Shop: return shopPanel;
			case GameState.Tutorial: return tutorialPanel;
			case GameState.Nickname: return nicknamePanel;
			case GameState.Win: return winPanel;
			case GameState.Lose: return losePanel;
			case GameState.ConnectFailed: return connectFailedPanel;
		}
		return null;
	}

	public void ExitTutorial()
	{
		PlayerPrefs.SetInt("tutorialPassed", 1);
		SetGameState(GameState.Game);
	}

	/// <summary>
	/// A mission won: the win panel until the player goes on.
	/// </summary>
	public void Win()
	{
		SetGameState(GameState.Win);
	}

	/// <summary>
	/// The player died. The angry animal pays its records reward and shows the totals.
	/// </summary>
	public void Lose()
	{
		if (IsAngryAnimal && RecordsCounter.Instance != null)
		{
			var records = RecordsCounter.Instance;
			int reward = (int)records.killedReward;
			AddMoney(reward);
			if (UIController.Instance != null)
				UIController.Instance.ShowTotalRecords((int)records.meters, records.killedAnimals, records.allies, reward);
		}
		SetGameState(GameState.Lose);
	}

	/// <summary>
	/// Brings the dead player back with full health.
	/// </summary>
	public void Resurrect()
	{
		var player = Player.Instance;
		if (player == null) return;
		var health = player.GetAbility<Health>();
		if (health != null)
			health.Resurrect();
		// Death switched the controller off.
		if (player.cc != null)
			player.cc.enabled = true;
		SetGameState(GameState.Game);
	}

	public void ShowInfo(string message)
	{
		if (infoText != null)
			infoText.text = message;
		if (infoPanel == null) return;
		infoPanel.SetActive(true);
		if (infoCoroutine != null)
			StopCoroutine(infoCoroutine);
		infoCoroutine = StartCoroutine(HideInfoCoroutine());
	}

	IEnumerator HideInfoCoroutine()
	{
		// Real time, so the message also goes away while the game is paused.
		yield return new WaitForSecondsRealtime(infoDuration);
		infoPanel.SetActive(false);
		infoCoroutine = null;
	}
	#endregion

	#region Buttons
	public void ButtonPause()
	{
		SetGameState(GameState.Pause);
	}

	public void ButtonResume()
	{
		SetGameState(GameState.Game);
	}

	public void ButtonMap()
	{
		SetGameState(GameState.Map);
	}

	public void ButtonShop()
	{
		SetGameState(GameState.Shop);
	}

	public void ButtonRestart()
	{
		Time.timeScale = 1;
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public void ButtonMainMenu()
	{
		Time.timeScale = 1;
		SceneManager.LoadScene(1);
	}

	public void ButtonNextPanel()
	{
		ShowMenuPanel(currentMenuPanel + 1);
	}

	// Modes of the select mode panel.
	public void ButtonPlayMultiplayer()
	{
		Play(true, true);
	}

	public void ButtonPlayMissions()
	{
		Play(false, true);
	}

	public void ButtonPlayFree()
	{
		Play(false, false);
	}

	void Play(bool multiplayer, bool missions)
	{
		PlayerPrefs.SetInt("IsMultiplayer", multiplayer ? 1 : 0);
		PlayerPrefs.SetInt("MissionsMode", missions ? 1 : 0);
		Time.timeScale = 1;
		SceneManager.LoadScene("game");
	}

	/// <summary>
	/// Shows one menu panel; past the last one nothing changes. A nickname panel with a saved name
	/// hides itself and is passed over.
	/// </summary>
	void ShowMenuPanel(int index)
	{
		if (menuPanels == null || index >= menuPanels.Length) return;
		currentMenuPanel = index;
		for (int i = 0; i < menuPanels.Length; i++)
		{
			if (menuPanels[i] != null)
				menuPanels[i].SetActive(i == index);
		}
		var nickname = menuPanels[index] != null ? menuPanels[index].GetComponentInChildren<NicknamePanel>(true) : null;
		if (nickname != null && Player.Instance != null)
		{
			nickname.Initialize();
			if (!nickname.needToAssign)
				ShowMenuPanel(index + 1);
		}
	}
	#endregion
}
