// The boss raid (multiplayer only): a raid point north of the start whose trigger asks the player
// to start a raid, walls that close the arena during the countdown and the fight, the players'
// circle and the boss's spot; the raid's interface (invitation and request panels with Yes/No, the
// countdown and the boss bar), beside the game panel so that it runs on under the map; and the raid
// tactics of the simulated players.
using System.Collections.Generic;
using Animals.Abilities.AI;
using Animals.UI;
using Animals.UI.Modules;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		static partial void BossRaid(GameScene s)
		{
			var go = Root("BossRaid");
			go.transform.position = new Vector3(2, 0, 12);
			var zone = Add<SphereCollider>(Child("RaidTrigger", go.transform), c => { c.isTrigger = true; c.radius = 3; c.center = new Vector3(0, 0.5f, 0); });
			var walls = Child("Walls", go.transform);
			foreach (var (pos, size) in new[] { (new Vector3(0, 1, 15), new Vector3(30, 2, 1)), (new Vector3(0, 1, -15), new Vector3(30, 2, 1)), (new Vector3(15, 1, 0), new Vector3(1, 2, 30)), (new Vector3(-15, 1, 0), new Vector3(1, 2, 30)) })
				Add<BoxCollider>(Child("Wall", walls.transform, pos), b => b.size = size);
			Add<global::BossRaid>(go, r =>
			{
				r.participantsCollider = zone;
				r.wallCollidersGameObject = walls;
				r.playersPointTransform = Child("PlayersPoint", go.transform, new Vector3(0, 0, -5)).transform;
				r.bossPointTransform = Child("BossPoint", go.transform, new Vector3(0, 0, 5)).transform;
				r.minParticipantsCount = 3;
			});

			var module = Add<BossRaidUIModule>(Panel("BossRaidPanel", s.canvas, false));
			RequestRaidUIPanel Request(string name, string message)
			{
				var panel = Add<RequestRaidUIPanel>(Panel(name, module.transform, false));
				Text("Message", panel.transform, message);
				Button("Yes", panel.transform, () => panel.Reply(true));
				Button("No", panel.transform, () => panel.Reply(false));
				return panel;
			}
			module.invitePanel = Request("InvitePanel", "Start a boss raid?");
			module.requestPanel = Request("RequestPanel", "Join the boss raid?");
			module.countdownText = Text("Countdown", module.transform);
			module.countdownText.gameObject.SetActive(false);
			module.bossHealthBar = StatBar("BossHealth", module.transform);
			module.bossHealthBar.gameObject.SetActive(false);
			((List<UIModule>)typeof(UIController).GetField("UIModules", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(s.ui)).Add(module);

			// The simulated players run to the raid point and bite the boss in reach.
			var remote = Object.FindObjectOfType<OnlineRoomManager>(true).remotePlayerPrefab.gameObject;
			T Part<T>(System.Action<T> set = null) where T : Component => Add(Child(typeof(T).Name, remote.transform), set);
			// Outside a raid they keep to their walking-around tactics.
			Set(remote.GetComponentInChildren<StrategyAbility>(true), "currentTacticsGroup", TacticsGroup.WalkingAround);
			var reach = Add<PlayerTriggerCollider>(Child("Trigger", remote.transform));
			Add<SphereCollider>(reach.gameObject, c => { c.isTrigger = true; c.radius = 2; c.center = new Vector3(0, 0.5f, 0); });
			Part<AttackAbility>(a => { a.trigger = reach; a.damage = 10; });
			Part<SuperAttackAbility>(a => a.triggerCollider = reach);
			const PassiveAbility.RefreshType timed = PassiveAbility.RefreshType.TimedDelay;
			foreach (var tactics in new TacticsAbility[] { Part<RunToRaidPointTacticsAbility>(), Part<FightBossTacticsAbility>(f => f.trigger = reach) })
			{
				tactics.tacticsGroup = TacticsGroup.BossRaid;
				tactics.type = timed;
				tactics.refreshTime = 0.5f;
				tactics.viewBounds = new Bounds(Vector3.zero, new Vector3(60, 20, 60));
			}
		}
	}
}
