// The scenes, built in code: what each Unity scene would hold, with the inspector values its
// scripts expect and buttons wired as the inspector would name them.
using Animals.Missions;
using Animals.Missions.Tasks;
using MyTools.Threads;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	// What a scene's builder has made so far, for the parts that jobs add to it.
	public class MenuScene
	{
		public GameManager gameManager;
		public Player player;
		public Transform canvas;
	}

	/// <summary>
	/// Filled once in Game, after the core panels, stats and trigger exist. The same object then
	/// goes through every part in a fixed order, and a part can read what an earlier one made.
	/// Settings, for example, gives sounds only to the abilities present when it runs.
	/// </summary>
	public class GameScene
	{
		public GameManager gameManager;
		public Player player;
		public UIController ui;
		public Transform canvas, hud, controls, stats;
		public PlayerTriggerCollider trigger;
		public GamePrefabsSO prefabs;
		public GamePrefabs gamePrefabs;
		public Home home;
		public Transform explorePoints;
		public GameObject missions;
	}

	public static partial class Scenes
	{
		// Each job adds what its part of a scene holds; a part nobody wrote yet is left out.
		static partial void Moving(GameScene s);
		static partial void Survival(GameScene s);
		static partial void Eating(GameScene s);
		static partial void Fighting(GameScene s);
		static partial void Pack(GameScene s);
		static partial void Growing(GameScene s);
		static partial void Shop(GameScene s);
		static partial void ShopMenu(MenuScene m);
		static partial void Missions(GameScene s);
		static partial void Bots(GameScene s);
		static partial void OnlineRoom(GameScene s);
		static partial void BossRaid(GameScene s);
		static partial void Map(GameScene s);
		static partial void Settings(GameScene s);
		static partial void SettingsMenu(MenuScene m);
		static partial void Cheats(GameScene s);
		static partial void Angry(GameScene s);
		static partial void Streaming(GameScene s);
		static partial void Ads(GameScene s);
		static partial void AdsMenu(MenuScene m);

		/// <summary>
		/// Program calls this before loading scene 0, so each index already has its builder. Index
		/// 0 builds the loading scene, 1 the menu, 2 the game.
		/// </summary>
		public static void Register()
		{
			Engine.RegisterScene(0, "Loading", Boot);
			Engine.RegisterScene(1, "Menu", Menu);
			Engine.RegisterScene(2, "game", Game);
		}

		static void Boot()
		{
			new GameObject("LoadingManager").AddComponent<LoadingManager>();
		}

		// Kept across scenes; a second copy destroys itself.
		static void Managers()
		{
			Add<ThreadsManager>(Root("ThreadsManager"));
			Add<SaveManager>(Root("SaveManager"));
		}

		/// <summary>
		/// Each scene gets its own settings asset. The menu's SettingsMenu puts the menu music on
		/// it, and the game's Settings puts the game music on it.
		/// </summary>
		static GameManager GameManager()
		{
			var settings = ScriptableObject.CreateInstance<GameManagerSettings>();
			settings.name = "GameSettings";
			return Add<GameManager>(Root("GameManager"), g => g.settings = settings);
		}

		// The player's animal; the scene's player profile comes from UserInfosSaver.
		static Player PlayerAnimal(Vector3 position)
		{
			var go = Root("Player");
			go.transform.position = position;
			// With height 1 and a centre 0.5 up, the capsule runs from y = 0.5 − 0.5 = 0 to 1, so
			// the animal stands on its own origin. The deer in Survival uses the same shape.
			Add<CharacterController>(go, c => { c.height = 1; c.radius = 0.5f; c.center = new Vector3(0, 0.5f, 0); });
			Child("Model", go.transform).AddComponent<Animator>();
			return Add<Player>(go, p => p.side = Animal.Side.Ally);
		}

		static T Ability<T>(Player player, string name = null) where T : Ability
		{
			// The child is named after the type unless a name is given; Ability<Health> makes a
			// child "Health". The parts look these up later with GetComponentInChildren, including
			// inactive objects.
			return Add<T>(Child(name ?? typeof(T).Name, player.transform));
		}

		// An ability with its button on the controls, wired to Act as the inspector would.
		static T ActiveAbility<T>(Player player, Transform controls, string buttonName) where T : ActiveAbility
		{
			var ability = Ability<T>(player);
			ability.button = Button(buttonName, controls, ability.Act);
			return ability;
		}

		static NicknamePanel NicknamePanel(Transform parent)
		{
			var panel = Panel("NicknamePanel", parent, false);
			var nickname = panel.AddComponent<NicknamePanel>();
			nickname.nicknameText = Text("NicknameText", panel.transform);
			var input = Panel("NicknameInput", panel.transform).AddComponent<InputField>();
			// The field writes into the panel's own nickname text. CheckNickname runs on every
			// change, and OK calls SetNickname.
			input.textComponent = nickname.nicknameText;
			input.onValueChanged.AddListener(nickname.CheckNickname);
			nickname.okButton = Button("OK", panel.transform, nickname.SetNickname);
			return nickname;
		}

		/// <summary>
		/// SelectModePanel must exist before ShopMenu and SettingsMenu run, because they find it
		/// under the canvas to hang their buttons on. UserInfosSaver comes last, just before Wake.
		/// </summary>
		static void Menu()
		{
			Managers();
			var player = PlayerAnimal(Vector3.zero);
			var gameManager = GameManager();
			var canvas = Canvas("MenuCanvas").transform;
			var m = new MenuScene { gameManager = gameManager, player = player, canvas = canvas };
			var nickname = NicknamePanel(canvas);
			var modes = Panel("SelectModePanel", canvas, false);
			var slot = Panel("MultiplayerSlot", modes.transform);
			Button("Multiplayer", slot.transform, gameManager.ButtonPlayMultiplayer);
			// The lock overlay sits inside the multiplayer slot, over the Multiplayer button.
			modes.AddComponent<SelectModePanel>().lockPanel = Overlay("MultiplayerLock", slot.transform);
			Button("Missions", modes.transform, gameManager.ButtonPlayMissions);
			Button("FreePlay", modes.transform, gameManager.ButtonPlayFree);
			gameManager.menuPanels = new[] { nickname.gameObject, modes };
			ShopMenu(m);
			SettingsMenu(m);
			AdsMenu(m);
			Add<UserInfosSaver>(Root("UserInfosSaver"));
			Wake();
		}

		static void Game()
		{
			Managers();
			// A 1-high box centred 0.5 down has its top face at y = 0, where the player and Home
			// stand. At 400 wide it spans −200 to 200, the same bounds the map camera is clamped
			// to.
			Add<BoxCollider>(Root("Ground"), b => { b.size = new Vector3(400, 1, 400); b.center = new Vector3(0, -0.5f, 0); });
			var home = Root("Home");
			home.transform.position = new Vector3(10, 0, 10);
			Add<Home>(home, h => h.spawnObjectsTarget = home.transform);

			var player = PlayerAnimal(new Vector3(0, 0, 0));
			var gameManager = GameManager();
			var spawn = Root("SpawnPoints").transform;
			Child("Spawn", spawn, new Vector3(2, 0, 2));
			var explore = Root("ExplorePoints").transform;
			Child("Lake", explore, new Vector3(40, 0, 40));
			// GetChild(0) is the "Spawn" point at (2, 0, 2), so that child must be made first.
			Add<OnlineRoomManager>(Root("OnlineRoomManager"), o => { o.locationItemForSpawn = spawn; o.initialSpawnPoint = spawn.GetChild(0); });
			var missions = Root("MissionManager");
			Add<MissionManager>(missions);
			// A new ExploreArea is created in each pass, so the two missions don't share a task.
			// Each task's description gets the same text as its name.
			foreach (var missionName in new[] { "MultiplayerMission", "SingleMission" })
			{
				var task = ScriptableObject.CreateInstance<ExploreArea>();
				task.name = "Explore the area";
				Set(task, "description", task.name);
				task.radius = 5;
				Add<Mission>(Child(missionName, missions.transform), m => { m.missionName = missionName; m.presetTasks.Add(task); });
			}

			var prefabs = ScriptableObject.CreateInstance<GamePrefabsSO>();
			prefabs.mapMark = Prefab("MapMark");
			prefabs.mapMark.AddComponent<MeshRenderer>();
			var gamePrefabs = Add<GamePrefabs>(Root("GamePrefabs"), g => g.explorePointsContainer = explore);
			Set(gamePrefabs, "prefabs", prefabs);

			var camera = Root("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			// The camera sits behind and above the animal, looking at it from its pivot.
			var cameraPoint = Child("CameraPoint", player.transform, new Vector3(0, 3, -6));
			cameraPoint.transform.localRotation = Quaternion.Euler(15, 0, 0);
			camera.transform.position = cameraPoint.transform.position;
			Add<SmoothFollow>(camera, s =>
			{
				s.target = cameraPoint.transform;
				// The pivot is 1.5 up the player, about half the camera point's height.
				s.wallClipStartPos = Child("CameraPivot", player.transform, new Vector3(0, 1.5f, 0)).transform;
				s.positionDamping = 5;
				s.rotationDamping = 5;
			});

			var canvas = Canvas("Canvas").transform;
			var hud = Panel("GamePanel", canvas, false);
			var ui = Add<UIController>(Root("UIController"));
			ui.moneyCounters = new[] { Text("Money", hud.transform) };
			var stats = Panel("Stats", hud.transform);
			ui.statsLayout = stats.AddComponent<GridLayoutGroup>();
			ui.inGameProgressBarsContainer = Panel("ProgressBars", hud.transform).AddComponent<GridLayoutGroup>();
			// Progress bars are copies of the template's hidden frame.
			ui.templateProgressBar = StatBar("ProgressBarTemplate", Panel("ProgressBarFrame", hud.transform, false).transform);
			ui.missionInfo = Text("MissionInfo", hud.transform);
			ui.enemyHealthBar = StatBar("EnemyHealth", hud.transform);
			ui.shopButton = Panel("ShopButton", hud.transform);
			ui.ControlButtons = Panel("ControlButtons", hud.transform);
			ui.fadeScreen = Image("Fade", canvas);
			ui.damageFader = Image("DamageFader", canvas);
			ui.ingamePanel = RecordsPanel("RecordsPanel", hud.transform);
			// Anchors from 0 to 1 with a zero size delta stretch the map panel over the whole
			// canvas.
			var map = Panel("MapPanel", canvas, false);
			var mapRect = (RectTransform)map.transform;
			mapRect.anchorMin = Vector2.zero;
			mapRect.anchorMax = Vector2.one;
			mapRect.sizeDelta = Vector2.zero;
			var mapCamera = Root("MapCamera");
			// From 100 up, looking straight down (90° about x), the orthographic size of 50 shows
			// a 100-unit-tall view of the ground. MapLeftBottom and MapRightTop keep it within
			// ±200.
			mapCamera.transform.position = new Vector3(0, 100, 0);
			mapCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
			ui.mapController = Add<MapController>(map, m =>
			{
				m.mapCamera = Add<Camera>(mapCamera, c => { c.orthographic = true; c.orthographicSize = 50; });
				m.clampCamLeftBottom = Root("MapLeftBottom").transform;
				m.clampCamLeftBottom.position = new Vector3(-200, 0, -200);
				m.clampCamRightTop = Root("MapRightTop").transform;
				m.clampCamRightTop.position = new Vector3(200, 0, 200);
				m.minZoom = 10;
			});
			Button("CloseMap", map.transform, gameManager.ButtonResume);
			Button("Map", hud.transform, gameManager.ButtonMap);
			var pause = Panel("PausePanel", canvas, false);
			ui.pauseMissionInfo = Text("PauseMissionInfo", pause.transform);
			Button("Resume", pause.transform, gameManager.ButtonResume);
			Button("MainMenu", pause.transform, gameManager.ButtonMainMenu);
			Button("Pause", hud.transform, gameManager.ButtonPause);
			var lose = Panel("LosePanel", canvas, false);
			ui.losePanel = RecordsPanel("LoseRecords", lose.transform);
			Button("MainMenu", lose.transform, gameManager.ButtonMainMenu);

			// Each stat gets its bar in the Stats grid. Survival and Shop later find these stats
			// by type, so each type is added only once.
			StatAbility Stat<T>(string name) where T : StatAbility
			{
				var stat = Ability<T>(player);
				stat.statBar = StatBar(name + "Bar", stats.transform);
				return stat;
			}
			Stat<Health>("Health");
			Stat<Satiety>("Satiety");
			Stat<WaterStat>("Water");
			Stat<Endurance>("Endurance");
			Stat<Sleepinness>("Sleepinness");
			var trigger = Child("Trigger", player.transform);
			// A trigger sphere of radius 1.5, raised 0.5 to the capsule's middle, handed to
			// SleepAbility as its trigger collider.
			Add<SphereCollider>(trigger, c => { c.isTrigger = true; c.radius = 1.5f; c.center = new Vector3(0, 0.5f, 0); });
			var triggerCollider = trigger.AddComponent<PlayerTriggerCollider>();
			ActiveAbility<SleepAbility>(player, ui.ControlButtons.transform, "Sleep").triggerCollider = triggerCollider;
			Ability<MoveAbility>(player);
			Ability<AttackAbility>(player);

			var tutorial = Panel("TutorialPanel", canvas, false).AddComponent<Tutorial>();
			tutorial.panels = new GameObject[2];
			// Two pages, each with a Next button to NextPanel. Page 1 hints at the joystick and
			// page 2 at eating, drinking and sleeping.
			for (int i = 0; i < tutorial.panels.Length; i++)
			{
				tutorial.panels[i] = Panel("TutorialPage" + (i + 1), tutorial.transform);
				Text("Hint", tutorial.panels[i].transform, i == 0 ? "Move with the joystick" : "Eat, drink and sleep to stay alive");
				Button("Next", tutorial.panels[i].transform, tutorial.NextPanel);
			}

			// These assignments come before the parts run, because Shop and Survival add to
			// gameManager.losePanel.
			gameManager.gamePanel = hud;
			gameManager.pausePanel = pause;
			gameManager.mapPanel = map;
			gameManager.losePanel = lose;
			gameManager.tutorialPanel = tutorial.gameObject;
			// The game builds its own nickname panel on its canvas, apart from the menu's.
			gameManager.nicknamePanel = NicknamePanel(canvas).gameObject;
			Add<InterfaceChanger>(Root("InterfaceChanger"), c => c.interfaceType = InterfaceTypes.Classic);

			var s = new GameScene
			{
				gameManager = gameManager, player = player, ui = ui, canvas = canvas, hud = hud.transform,
				controls = ui.ControlButtons.transform, stats = stats.transform, trigger = triggerCollider,
				prefabs = prefabs, gamePrefabs = gamePrefabs, home = home.GetComponent<Home>(), explorePoints = explore,
				missions = missions,
			};
			// The order matters. Survival and Shop set values on stats made above. Settings gives
			// sounds only to the ActiveAbility, BaseMoveAbility and Health objects that exist when
			// it runs, so anything added by Cheats, Angry, Streaming or Ads gets none.
			Moving(s);
			Survival(s);
			Eating(s);
			Fighting(s);
			Pack(s);
			Growing(s);
			Shop(s);
			Missions(s);
			Bots(s);
			OnlineRoom(s);
			BossRaid(s);
			Map(s);
			Settings(s);
			Cheats(s);
			Angry(s);
			Streaming(s);
			Ads(s);
			// UserInfosSaver is added after all the parts, just before Wake.
			Add<UserInfosSaver>(Root("UserInfosSaver"));
			Wake();
		}

		/// <summary>
		/// Builds both the HUD's in-game records and the lose panel's records. The "Allies" text
		/// fills spawnedText.
		/// </summary>
		static RecordsPanel RecordsPanel(string name, Transform parent)
		{
			var panel = Panel(name, parent).AddComponent<RecordsPanel>();
			panel.distanceText = Text("Distance", panel.transform);
			panel.killedText = Text("Killed", panel.transform);
			panel.spawnedText = Text("Allies", panel.transform);
			panel.rewardText = Text("Reward", panel.transform);
			return panel;
		}
	}
}
