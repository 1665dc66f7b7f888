// Moving on the ground: the walk's speed, sprint held on its button, the plain jump, the long jump
// with its flight stats, howl with its cooldown, the camera rig turned from the right half of the
// screen, and the forward/back buttons. Sprint and the forward/back buttons are held: `pointer X Y down` on them
// (Sprint at 1700 200, Forward at 160 400, Back at 160 200, the camera area x > 960), then `up`.
// In the air, in water and on walls: see InAirAndWater below.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Moving(GameScene s)
		{
			var player = s.player;
			player.GetComponentInChildren<MoveAbility>(true).moveSpeed = 3;

			// The camera point hangs from a rig at the pivot: yaw on X, pitch on Y.
			var rigX = Child("CamRigX", player.transform, new Vector3(0, 1.5f, 0)).transform;
			var rigY = Child("CamRigY", rigX).transform;
			player.transform.Find("CameraPoint").SetParent(rigY, true);
			var cameraPanel = Image("CameraPanel", s.controls);
			cameraPanel.rectTransform.sizeDelta = new Vector2(960, 1080);
			cameraPanel.transform.localPosition = new Vector3(480, 0);
			cameraPanel.gameObject.AddComponent<ControlsPanel>();
			var rotate = Ability<RotateCamAbility>(player);
			rotate.type = PassiveAbility.RefreshType.Update;
			rotate.camRigX = rigX;
			rotate.camRigY = rigY;

			// Switched on while held; it stays awake to lock its button when endurance is low.
			var sprint = Ability<SprintAbility>(player);
			sprint.type = PassiveAbility.RefreshType.Update;
			sprint.disableAbilityItself = false;
			sprint.perLevelSpeedMultipliers = new[] { 2f, 2.2f, 2.4f, 2.6f, 2.8f, 3f };
			sprint.enduranceDecrease = 10;
			sprint.button = Button("Sprint", s.controls, null);
			sprint.button.transform.localPosition = new Vector3(740, -340);
			var hold = sprint.button.gameObject.AddComponent<EventTrigger>();
			void On(EventTriggerType id, System.Action call)
			{
				var entry = new EventTrigger.Entry { eventID = id };
				entry.callback.AddListener(_ => call());
				hold.triggers.Add(entry);
			}
			On(EventTriggerType.PointerDown, sprint.Enable);
			On(EventTriggerType.PointerUp, sprint.Disable);

			// The long jump: launched by its button, it flies along the vector at the speed and
			// spends fatigue per second of flight from endurance.
			var jump = Ability<LongJumpAbility>(player);
			jump.type = PassiveAbility.RefreshType.FixedUpdate;
			jump.refreshTime = 0.02f;
			jump.jumpButton = Button("LongJump", s.controls, jump.Act);
			void Flight<T>(params float[] perLevel) where T : Ability
			{
				var flight = Ability<T>(player);
				Set(flight, "perLevelStats", perLevel);
				flight.UpdateLevel();
			}
			Flight<FlightSpeedAbility>(8, 9, 10, 11, 12, 13);
			Flight<FlightVectorAbility>(45, 45, 45, 45, 45, 45);
			Flight<FlightDistanceAbility>(0.25f, 0.3f, 0.35f, 0.4f, 0.45f, 0.5f);
			Flight<FatigueAbility>(30, 27, 24, 21, 18, 15);

			// The plain jump pushes the body (its Rigidbody, below) up and forward for 10 endurance.
			ActiveAbility<JumpAbility>(player, s.controls, "Jump");
			// Howl sets its cooldown's multiplier, then the button starts the 60 s cooldown.
			var howl = ActiveAbility<HowlAbility>(player, s.controls, "Howl");
			var cooldown = Image("Cooldown", howl.button.transform, true).gameObject.AddComponent<btnCd>();
			howl.button.onClick.AddListener(() => cooldown.SetTimer(60));

			// Forward/back buttons drive the "Forward" axis (flying and swimming read it).
			var additional = Panel("AdditionalControls", s.controls);
			foreach (var (name, forward, y) in new[] { ("Forward", true, -140f), ("Back", false, -340f) })
			{
				var button = Image(name, additional.transform);
				button.transform.localPosition = new Vector3(-800, y);
				button.gameObject.AddComponent<ControlsButton>().forward = forward;
			}
			additional.AddComponent<AdditionalControls>();
			InAirAndWater(s);
		}

		// Flying, swimming, floating and climbing, one move at a time as ChangeMoveTypeAbility
		// switches them: the TakeOff, Land, Dive, Climb and Walk buttons call it, and Fall drops the
		// animal off a wall. Flying and swimming go up and down with Vertical and forward with the
		// Forward axis (`axis Forward 1` or the forward button). A lake of water 3 deep on the
		// ground from (32, 32) to (48, 48), and a wall 6 high across x -3..7 at z -20.
		static void InAirAndWater(GameScene s)
		{
			var player = s.player;
			var move = player.GetComponentInChildren<MoveAbility>(true);
			int ground = LayerMask.NameToLayer("Ground");
			// The terrain is on the Ground layer, where fliers land and crawlers crawl.
			foreach (var go in Engine.Objects)
				if (go.name == "Ground" && go.transform.parent == null) go.layer = ground;

			// The player copies no target's move, so its switcher needs no refresh.
			var change = Ability<ChangeMoveTypeAbility>(player);
			change.type = PassiveAbility.RefreshType.None;
			var longJump = player.GetComponentInChildren<LongJumpAbility>(true);
			var sleep = player.GetComponentInChildren<SleepAbility>(true);
			var plainJump = player.GetComponentInChildren<JumpAbility>(true);

			// Speed and turn as the flight stats give them at level 0.
			var fly = Ability<FlyAbility>(player);
			fly.moveSpeed = 8;
			fly.rotateSpeed = 45;
			fly.trigger = s.trigger;
			fly.flyButton = Button("TakeOff", s.controls, () => change.ChangeMoveType(fly)).gameObject;
			fly.landButton = Button("Land", s.controls, () => change.ChangeMoveType(move)).gameObject;

			var swim = Ability<SwimAbility>(player);
			swim.moveSpeed = 2;
			swim.trigger = s.trigger;
			swim.diveButton = Button("Dive", s.controls, () => change.ChangeMoveType(swim)).gameObject;

			var surf = Ability<WaterSurfAbility>(player);
			surf.type = PassiveAbility.RefreshType.FixedUpdate;
			surf.layerMask = LayerMask.GetMask("Water");
			surf.abilitiesToDeactivate = new Ability[] { longJump, plainJump, sleep };
			fly.abilitiesToDeactivate = new List<Ability> { longJump, plainJump, sleep, surf };
			swim.abilitiesToDeactivate = new List<Ability> { longJump, plainJump, sleep, surf };

			// Crawling takes its shape from a capsule, and a fall from it is left to the body's gravity;
			// the body's drag lets a plain jump's push die away about its length forward.
			Add<CapsuleCollider>(player.gameObject, c => { c.isTrigger = true; c.height = 1; c.radius = 0.5f; c.center = new Vector3(0, 0.5f, 0); });
			Add<Rigidbody>(player.gameObject, r => { r.useGravity = false; r.drag = 1; });
			var wall = Ability<WallMoveAbility>(player);
			wall.moveSpeed = 2;
			wall.raycastMask = LayerMask.GetMask("Ground");
			wall.buttonFall = Button("Fall", s.controls, wall.FallOff).gameObject;
			wall.buttonFall.SetActive(false);
			Button("Climb", s.controls, () => change.ChangeMoveType(wall));
			Button("Walk", s.controls, () => change.ChangeMoveType(move));

			var lake = Root("LakeWater");
			lake.layer = LayerMask.NameToLayer("Water");
			lake.transform.position = new Vector3(40, 0, 40);
			Add<BoxCollider>(lake, b => { b.isTrigger = true; b.size = new Vector3(16, 3, 16); b.center = new Vector3(0, 1.5f, 0); });
			var wallObject = Root("Wall");
			wallObject.layer = ground;
			wallObject.transform.position = new Vector3(2, 0, -20);
			Add<BoxCollider>(wallObject, b => { b.size = new Vector3(10, 6, 1); b.center = new Vector3(0, 3, 0); });
		}
	}
}
