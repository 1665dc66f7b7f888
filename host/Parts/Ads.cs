// Ads and analytics: the ad objects are kept off in the scene and switched on by an AdsActivator.
// In the game, AdsControl holds the interval ads while the player is hurt and counts the losses;
// in the menu, the interstitial's impression call (kept across scenes) sends its event. The
// analytics config (registered by the shop) gets the game's events module; buttons and panels
// carry action queues as the inspector would set them, and the shop panels their buy-event values.
using System.Collections.Generic;
using TELLEREN;
using UnityEngine;
using static Host.Build;
using static TELLEREN.TELLEREN_ActionQueueCaller;

namespace Host
{
	public static partial class Scenes
	{
		static partial void Ads(GameScene s)
		{
			AnalyticsEvents(s.gameManager);
			var control = Off("AdsControl");
			control.AddComponent<AdsControl>();
			Add<AdsActivator>(Root("Ads"), a => a.ads = new[] { control });

			// The tutorial's Next buttons report the step (the tutorial's %tutorial% property);
			// the last one also reports that the tutorial is done.
			var pages = s.gameManager.tutorialPanel.GetComponent<Tutorial>().panels;
			for (int i = 0; i < pages.Length; i++)
			{
				var actions = new List<CallAction> { Action(ActionType.CallEvent, "Tutorial", "%tutorial%") };
				if (i == pages.Length - 1)
					actions.AddRange(new[] { Action(ActionType.DelayFrames, "", "1"), Action(ActionType.CallEvent, "Tutorial Done", "%menu%") });
				Queue(pages[i].transform.Find("Next").gameObject, ExecuteOn.ButtonClick, actions.ToArray());
			}
			Queue(s.gameManager.losePanel, ExecuteOn.OnEnable, Action(ActionType.CallEvent, "Level Lose", "%menu%"));
		}

		static partial void AdsMenu(MenuScene m)
		{
			AnalyticsEvents(m.gameManager);
			var impression = Off("TELLEREN_Impression");
			Queue(impression, ExecuteOn.Never, Action(ActionType.CallEvent, "Interstitial Shown", "%menu%"));
			impression.AddComponent<TELLEREN_ImpressionCall>();
			Add<AdsActivator>(Root("Ads"), a => a.ads = new[] { impression });

			var modes = m.canvas.Find("SelectModePanel");
			foreach (var (button, mode) in new[] { ("FreePlay", "free"), ("Missions", "missions"), ("MultiplayerSlot/Multiplayer", "multiplayer") })
				Queue(modes.Find(button).gameObject, ExecuteOn.ButtonClick,
					Action(ActionType.SwitchMenu, "", "", "Main Menu"), Action(ActionType.CallEvent, "Start Game", mode + ";%menu%"));
		}

		// The game's events, added to the analytics config the shop registered for this scene; the
		// shop panels' buy events: a skin is type 0, an ability its row number (after the rows of
		// the tabs before it), with the level bought.
		static void AnalyticsEvents(GameManager gameManager)
		{
			var module = ScriptableObject.CreateInstance<TELLEREN_ModuleBasic>();
			module.name = "GameEvents";
			module.availableEvents = new List<TELLEREN_Event>();
			foreach (var (name, keys) in new[] { ("Start Game", "%mode%;%menu%"), ("Tutorial", "%step%"), ("Tutorial Done", "%menu%"),
				("Level Lose", "%menu%"), ("Interstitial Shown", "%menu%") })
				module.availableEvents.Add(new TELLEREN_Event { Event = name, Keys = keys, GameObjSearchName = "" });
			Resources.Load<TELLEREN_Core>("TELLEREN_CoreCfg").connectedModules.Add(module);

			int rows = 0;
			foreach (var panel in gameManager.shopPanel.GetComponentsInChildren<ShopPanel>(true))
			{
				var buy = new TELLEREN_BuyEvtsCaller();
				Set(buy, "m_valuesTemplate", panel is SkinsShop ? "0; %item%" : "%type%; %item%; %level%");
				Set(panel, "m_buyEvent", buy);
				if (!(panel is AbilitiesShop)) continue;
				Set(panel, "itemIdxOffset", rows);
				rows += panel.GetComponentsInChildren<UpgradableAbility>(true).Length;
			}
		}

		// An object kept off in the scene until an AdsActivator turns it on.
		static GameObject Off(string name)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static CallAction Action(ActionType type, string evtName, string values, string keys = "")
		{
			return new CallAction { aType = type, evtName = evtName, evtKeys = keys, evtValues = values };
		}

		static void Queue(GameObject go, ExecuteOn on, params CallAction[] actions)
		{
			Add<TELLEREN_ActionQueueCaller>(go, c => c.callActionQueues = new List<CallQueue> { new CallQueue { executeOn = on, queue = new List<CallAction>(actions) } });
		}
	}
}
