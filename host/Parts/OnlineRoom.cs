// The online room: the remote player prefab the OnlineRoomManager fills the room with (an AIPlayer
// led by a strategy that idles or wanders, wearing one of two skins, its nickname shown over it),
// the levels new profiles are drawn from, the nickname canvas (a billboard) and the chat that tells who connected and the panel of a lost connection.
using Animals.Abilities.AI;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void OnlineRoom(GameScene s)
		{
			var room = Object.FindObjectOfType<OnlineRoomManager>(true);
			// Most new players are low level, a few reach 20.
			Set(room, "levelDistributionCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.8f, 5), new Keyframe(1, 20)));

			var nickCanvas = Prefab("NicknameCanvas");
			nickCanvas.AddComponent<RectTransform>();
			nickCanvas.transform.localPosition = new Vector3(0, 2, 0);
			s.prefabs.canvasNickname = nickCanvas.AddComponent<Canvas>();
			nickCanvas.AddComponent<Billboard>();
			Text("Nickname", nickCanvas.transform);

			T Part<T>(GameObject go, System.Action<T> set = null) where T : Component => Add(Child(typeof(T).Name, go.transform), set);
			const PassiveAbility.RefreshType timed = PassiveAbility.RefreshType.TimedDelay;
			var go = Prefab("RemotePlayer");
			Add<CharacterController>(go, c => { c.height = 1; c.radius = 0.5f; c.center = new Vector3(0, 0.5f, 0); });
			var model = Child("Model", go.transform);
			model.AddComponent<Animator>();
			model.AddComponent<MeshRenderer>();
			var remote = Add<AIPlayer>(go, p => p.side = Animal.Side.Neutral);
			Part<Health>(go, h => h.baseStats = h.maxValue = 100);
			CustomizeMaterialAbility.Skin Skin(string name) => new CustomizeMaterialAbility.Skin { materials = new[] { new Material((Shader)null) { name = name } } };
			Part<CustomizeMaterialAbility>(go, c => c.skins = new[] { Skin("Brown"), Skin("Grey") });
			Part<ShowNickNameAbility>(go);
			Part<MoveAbility>(go, m => { m.moveSpeed = 4; m.rotateSpeed = 180; });
			Part<PathFindAbility>(go, p => p.nextWaypointDistance = 3);
			Part<StrategyAbility>(go, st => { st.type = timed; st.refreshTime = 0.5f; });
			foreach (var tactics in new TacticsAbility[] { Part<IdleTacticsAbility>(go), Part<WalkingAroundTacticsAbility>(go) })
			{
				// Near the player or far from it (Easy or Manual) as well as in the raid's wake.
				tactics.tacticsGroup = TacticsGroup.WalkingAround | TacticsGroup.Easy | TacticsGroup.Manual;
				tactics.type = timed;
				tactics.refreshTime = 1;
				tactics.viewBounds = new Bounds(Vector3.zero, new Vector3(60, 20, 60));
			}
			room.remotePlayerPrefab = remote;

			// A lost connection shows this until the game goes back to the main menu.
			s.gameManager.connectFailedPanel = Panel("ConnectFailedPanel", s.canvas, false);
			Text("Message", s.gameManager.connectFailedPanel.transform, "Connection lost");

			var chat = s.hud.Find("ChatPanel");
			Add<OnlineRoomToChatConnector>(Root("OnlineRoomToChat"), c => { c.onlineRoom = room; c.chatPanel = chat.GetComponent<SimpleChatPanel>(); });
		}
	}
}
