// Moving on the ground: the walk's speed, sprint held on its button, the long jump with its flight
// stats, howl with its cooldown, the camera rig turned from the right half of the screen, and the
// forward/back buttons. Sprint and the forward/back buttons are held: `pointer X Y down` on them
// (Sprint at 1700 200, Forward at 160 400, Back at 160 200, the camera area x > 960), then `up`.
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
		}
	}
}
