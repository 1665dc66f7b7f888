/*
 * Checks the analytics events that the game writes to the Unity log. The constructor hooks Logged
 * onto Application.logMessageReceived, so every message lands in log. Dispose unhooks it before
 * the world's own cleanup runs. Events keeps only the analytics lines, with their prefix cut off.
 * IntoGame walks from the start screen through the nickname, free play and two tutorial steps, so
 * each test begins in play with a known event history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using TELLEREN;
using TELLEREN.Examples;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TELLEREN.TELLEREN_ActionQueueCaller;

namespace Game.Tests
{
	// Ads and analytics: events land in the log as "Analytics event NAME {k=v, ...}".
	public class AdsTests : TestWorld, IDisposable
	{
		readonly List<string> log = new List<string>();

		public AdsTests()
		{
			Application.logMessageReceived += Logged;
		}

		void Logged(string message, string stackTrace, LogType type) => log.Add(message);

		void IDisposable.Dispose()
		{
			Application.logMessageReceived -= Logged;
			// The handler is removed first, so messages logged after this test no longer reach its
			// list.
			Dispose();
		}

		/// <summary>
		/// "Analytics event " is 16 characters long, so Substring(16) leaves, for example,
		/// "Tutorial {step=1}".
		/// </summary>
		List<string> Events() => log.Where(m => m.StartsWith("Analytics event ")).Select(m => m.Substring(16)).ToList();

		void IntoGame(int money = 0)
		{
			// The balance is stored before any frame runs; the shop test passes 1000 so it can
			// afford its purchases.
			PlayerPrefs.SetInt("money", money);
			Engine.RunFrames(10);
			Commands.Run("type NicknameInput Bobby");
			Commands.Run("click OK");
			Engine.RunFrames(2);
			Commands.Run("click FreePlay");
			Engine.RunFrames(5);
			Commands.Run("click Next");
			Engine.RunFrames(1);
			Commands.Run("click Next");
			Engine.RunFrames(2);
		}

		[Fact]
		public void ButtonsAndPurchasesSendTheirEventsInOrder()
		{
			IntoGame(1000);
			Commands.Run("click ShopButton");
			Engine.RunFrames(1);
			Commands.Run("click SkinCard(Clone) 2");
			Commands.Run("click UpgradesTab");
			Engine.RunFrames(1);
			Commands.Run("click Upgrade 1");
			// Numbers come out with a comma as the decimal mark, as in level=0,25 here and a=1,5
			// below.
			Assert.Equal(new[]
			{
				"Start Game {mode=free, menu=0}", "Tutorial {step=1}", "Tutorial {step=2}", "Tutorial Done {menu=0}",
				"Buy Item {type=0, item=2}", "Buy Item {type=1, item=2, level=0,25}",
			}, Events());
		}

		// Every second loss (K = 2) starts the count again.
		[Theory]
		[InlineData(0, 1)]
		[InlineData(1, 0)]
		public void ADeathIsCountedAndTheLosePanelSendsItsEvent(int before, int after)
		{
			IntoGame();
			// With before = 1, this loss makes the second one, and the count falls back to 0.
			PlayerPrefs.SetInt("countWinLose", before);
			// The damage of 1000 is far above the health, so the player dies at once.
			Player.Instance.GetAbility<Health>().ApplyDamage(null, "bite", 1000);
			Engine.RunFrames(5);
			Assert.Equal(after, PlayerPrefs.GetInt("countWinLose"));
			Assert.Equal("Level Lose {menu=0}", Events().Last());
		}

		// The harmless mistake: an event no module defines goes out with the action's own keys,
		// an unknown menu is skipped, and the queue goes on after its delay.
		[Fact]
		public void AQueueGoesOnPastAnUnknownEventAndMenuAndWaitsItsFrames()
		{
			IntoGame();
			var go = new GameObject("Button");
			// While the object is inactive, adding components runs none of their start-up code.
			// That code runs only at SetActive(true), after callActionQueues is filled.
			go.SetActive(false);
			go.AddComponent<Button>();
			go.AddComponent<TELLEREN_ActionQueueCaller>().callActionQueues = new List<CallQueue> { new CallQueue { queue = new List<CallAction>
			{
				new CallAction { evtName = "No Such Event", evtKeys = "a;b", evtValues = "1.5;%menu%" },
				new CallAction { aType = ActionType.SwitchMenu, evtKeys = "Shop" },
				new CallAction { aType = ActionType.DelayFrames, evtValues = " 2" },
				new CallAction { evtName = "Tutorial Done", evtKeys = "", evtValues = "%menu%" },
			} } };
			go.SetActive(true);
			var before = Events().Count;
			go.GetComponent<Button>().onClick.Invoke();
			// "1.5" comes out as 1,5 and "%menu%" as 0, the same menu value the tutorial event
			// shows.
			Assert.Equal("No Such Event {a=1,5, b=0}", Events().Last());
			Assert.Contains("No such menu \"Shop\"", log);
			Engine.RunFrames(1);
			// After one frame of the two-frame delay, only the "No Such Event" event has been
			// added.
			Assert.Equal(before + 1, Events().Count);
			Engine.RunFrames(1);
			Assert.Equal("Tutorial Done {menu=0}", Events().Last());
			// Only queue 0 exists, so index 1 gives a warning instead of running anything.
			go.GetComponent<TELLEREN_ActionQueueCaller>().ExecuteActionQueue(1);
			Assert.Equal("TELLEREN Warning: wrong queue index", log.Last());
		}

		[Fact]
		public void TheImpressionCallIsKeptOnceAcrossScenes()
		{
			IntoGame();
			var first = UnityEngine.Object.FindObjectOfType<TELLEREN_ImpressionCall>();
			Commands.Run("click Pause");
			Commands.Run("click MainMenu");
			Engine.RunFrames(5);
			Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			// Single checks that exactly one instance is left after the scene change, and Same
			// checks that it is the one found in the game scene.
			Assert.Same(first, Assert.Single(UnityEngine.Object.FindObjectsOfType<TELLEREN_ImpressionCall>()));
		}

		[Fact]
		public void TheExampleShopsSendTheSlotTheirTypeAndTheLevel()
		{
			// The test never enters play, so the event list holds only the events from this test.
			Engine.RunFrames(10);
			var go = new GameObject("Examples");
			var shop = go.AddComponent<FKUexampleShop>();
			shop.itemType = 3;
			shop.BuyItem(0);
			var upgrades = go.AddComponent<FKUexampleUpgradeShop>();
			// The private template is set through reflection so that the level is sent as well.
			typeof(TELLEREN_BuyEvtsCaller).GetField("m_valuesTemplate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.SetValue(upgrades.upgradeEvt, "%type%; %item%; %level%");
			// Slot 2 goes out as item=3, just as slot 0 went out as item=1 above. Each buy raises
			// the level by one: 1, then 2.
			upgrades.BuyUpgrade(2);
			upgrades.BuyUpgrade(2);
			Assert.Equal(new[] { "Buy Item {type=3, item=1}", "Buy Item {type=1, item=3, level=1}", "Buy Item {type=1, item=3, level=2}" }, Events());
		}
	}
}
