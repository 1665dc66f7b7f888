/*
 * Checks a set of small game pieces one at a time, mostly on objects the test builds itself with
 * Obj rather than taking them from a scene. Receiver counts the messages it gets by name,
 * TestModule counts its initializations, and SlowJob records how many jobs run at once; the tests
 * read these counts after stepping frames. The static counters in SlowJob persist between tests,
 * so a test that uses them resets them first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Animals.UI;
using Animals.UI.Modules;
using Host;
using MyTools.Threads;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static System.Reflection.BindingFlags;

namespace Game.Tests
{
	public class SmallPartsTests : TestWorld
	{
		/// <summary>
		/// Both messages add to one count, and both methods are private, so they are reached only
		/// by name.
		/// </summary>
		public class Receiver : MonoBehaviour
		{
			public int count;
			void OnPing(string msg) => count++;
			void Click() => count++;
		}

		public class TestModule : UIModule
		{
			public int inits;
			public override void Initialize() => inits++;
		}

		class SlowJob : ThreadedJob
		{
			/// <summary>
			/// These are shared by all jobs: running counts the jobs inside ThreadFunction right
			/// now, and most keeps the highest value running has reached.
			/// </summary>
			public static int running, most;
			public bool fail;
			/// <summary>
			/// The same callback serves as both the done and the failed handler, so a job that
			/// throws is counted too.
			/// </summary>
			public SlowJob(Action<ThreadedJob> done) : base(done, done) { }
			protected override void ThreadFunction()
			{
				// Worker threads change the counters, so each change is made under a lock on the
				// type.
				lock (typeof(SlowJob)) most = Math.Max(most, ++running);
				Thread.Sleep(40);
				lock (typeof(SlowJob)) running--;
				// The throw comes after the decrement, so a failing job still leaves running
				// correct.
				if (fail) throw new InvalidOperationException("job failed");
			}
		}

		static GameObject Obj(string name, Transform parent = null, params Type[] types)
		{
			var go = new GameObject(name, types);
			// With worldPositionStays false, the child keeps its local position instead of being
			// moved to hold its world one.
			if (parent != null) go.transform.SetParent(parent, false);
			return go;
		}

		[Fact]
		public void InTheGameTheTimeManagerRunsCallbacksOnTheScaledClock()
		{
			// The same steps as starting, naming the player and entering free play.
			foreach (var c in "frames 10,type NicknameInput Bobby,click OK,frames 2,click FreePlay,frames 5,click Next,click Next".Split(','))
				Commands.Run(c);
			var manager = Object.FindObjectOfType<TimeManager>();
			int calls = 0;
			Action tick = () => calls++;
			TimeManager.AddUpdateCallback(tick);
			// Adding the same callback twice still makes only 5 calls over 5 frames, so it is held
			// once; the two frames after its removal add none.
			TimeManager.AddUpdateCallback(tick);
			Engine.RunFrames(5);
			TimeManager.RemoveUpdateCallback(tick);
			Engine.RunFrames(2);
			Assert.Equal(5, calls);
			Assert.Equal(0, TimeManager.Time);
			TimeManager.TimeScale = 0.5f;
			// With TimeScale 0.5, Time follows Unity's clock at half speed, compared to four
			// decimals.
			Assert.Equal(Time.time * 0.5f, TimeManager.Time, 4);
			Assert.Equal(0.01f, TimeManager.DeltaTime, 4);
			// A second TimeManager destroys itself.
			Obj("TimeManager2").AddComponent<TimeManager>();
			// One frame lets the second manager's startup run and remove it, leaving only the
			// first.
			Engine.RunFrames(1);
			Assert.Equal(new[] { manager }, Object.FindObjectsOfType<TimeManager>());
		}

		[Fact]
		public void EventBusCallsTheListenersOfANameUntilTheyLeave()
		{
			// Clearing the instance drops listeners that earlier tests left behind.
			EventBus.instance = null;
			int buys = 0, others = 0;
			UnityAction buy = () => buys++, other = () => others++;
			EventBus.AddEventListener(GameEventNames.BUY, buy);
			EventBus.AddEventListener(GameEventNames.BUY, other);
			EventBus.AddEventListener(GameEventNames.NO_MONEY, other);
			EventBus.TriggerEvent(GameEventNames.BUY);
			EventBus.TriggerEvent(GameEventNames.NO_MONEY);
			EventBus.RemoveEventListener(GameEventNames.BUY, buy);
			EventBus.RemoveEventListener("never_registered", buy);
			EventBus.TriggerEvent(GameEventNames.BUY);
			EventBus.TriggerEvent("Buy");
			// Trace: BUY gives buys 1 and others 1, NO_MONEY gives others 2, and BUY after buy's
			// removal gives others 3; removing from an unknown name and triggering "Buy" change
			// nothing.
			Assert.Equal((1, 3), (buys, others));
		}

		[Fact]
		public void BroadcastAllReachesEveryObjectOnceAndAClickOnlyItsTarget()
		{
			var a = Obj("A").AddComponent<Receiver>();
			var a1 = Obj("A1", a.transform).AddComponent<Receiver>();
			var a2 = Obj("A2", a1.transform).AddComponent<Receiver>();
			var b = Obj("B").AddComponent<Receiver>();
			MyTools.Tools.BroadcastAll("OnPing", "hi");
			MyTools.Tools.BroadcastAll("NobodyHasThis", "hi");
			// The nested A1 and A2 are reached once each, not again through their parent, and an
			// unknown method name throws nothing.
			Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { a.count, a1.count, a2.count, b.count });
			var click = Obj("Button").AddComponent<ClickBehaviour>();
			click.clickObject = a1.gameObject;
			click.PerformClick();
			// The click reaches A1 and its child A2 but not the parent A or B, so the counts
			// become 1, 2, 2, 1.
			Assert.Equal(new[] { 1, 2, 2, 1 }, new[] { a.count, a1.count, a2.count, b.count });
		}

		// Four items with two different values can't give three different ones: repeats come back.
		[Fact]
		public void ARandomArrayLongerThanItsDifferentValuesEnds()
		{
			var items = new[] { 1, 1, 1, 2 };
			// The call runs on a task with a 2 s wait, so a loop that never ends fails the test
			// instead of hanging it.
			var pick = System.Threading.Tasks.Task.Run(() => items.RandomArray(3));
			Assert.True(pick.Wait(2000));
			Assert.All(pick.Result, i => Assert.Contains(i, items));
		}

		[Fact]
		public void ThreadsManagerRunsTwoJobsAtATimeAndTheirCallbacksComeBack()
		{
			Engine.RunFrames(10);
			// The peak is reset because the static counters remain from other tests.
			SlowJob.most = 0;
			int done = 0;
			for (int i = 0; i < 5; i++)
				ThreadsManager.Instance.AddJob(new SlowJob(j => done++) { fail = i == 2 });
			// A null job is accepted without an exception.
			ThreadsManager.Instance.AddJob(null);
			// The loop waits up to 500 frames, sleeping 5 ms each, until all five callbacks have
			// run.
			for (int i = 0; i < 500 && done < 5; i++, Thread.Sleep(5))
				Engine.RunFrames(1);
			Engine.RunFrames(2);
			Assert.Equal(5, done);
			// A peak of exactly 2 shows that two jobs overlapped and that no more than two ever
			// ran together.
			Assert.Equal(2, SlowJob.most);
		}

		// The tester queues a hundred jobs a second while useThreads is on, and the manager works
		// them off.
		[Fact]
		public void TheThreadsTesterQueuesABatchOfJobsEachSecondWhileItUsesThreads()
		{
			Engine.RunFrames(10);
			// The queue is private, so reflection reads its count.
			var queue = (System.Collections.ICollection)typeof(ThreadsManager).GetField("jobsQueue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ThreadsManager.Instance);
			var tester = Obj("ThreadsTester").AddComponent<ThreadsTester>();
			Engine.RunFrames(1);
			// One frame after the tester is added, a batch of 90 to 100 jobs is waiting.
			Assert.InRange(queue.Count, 90, 100);
			tester.useThreads = false;
			for (int i = 0; i < 500 && queue.Count > 0; i++, Thread.Sleep(5))
				Engine.RunFrames(1);
			Assert.Equal(0, queue.Count);
			// Sixty more frames with useThreads off bring no new batch.
			Engine.RunFrames(60);
			Assert.Equal(0, queue.Count);
		}

		[Fact]
		public void AnimationsHelperPlaysAnActionAndSendsItsEvents()
		{
			Engine.RunFrames(10);
			var animal = Obj("Animal");
			var model = Obj("Model", animal.transform);
			var animation = model.AddComponent<Animation>();
			// The clips are assigned one after another, so idle, the last one, is left as the
			// default clip.
			foreach (var n in new[] { "attack", "die", "idle" })
				animation.clip = new AnimationClip { name = n };
			var hits = model.AddComponent<Receiver>();
			var helper = animal.AddComponent<AnimationsHelper>();
			CharacterAction Action(string name, bool mustEnd, params CharacterAction.AnimationEvent[] events)
				=> new CharacterAction { name = name, animationName = name.ToLower(), interrupt = true, mustEnd = mustEnd, speed = 2, events = events };
			helper.actions = new[] {
				Action("Attack", false, new CharacterAction.AnimationEvent { functionName = "Click" }),
				Action("Die", true), Action("Idle", false) };
			helper.SetTrigger("Attack");
			helper.SetBool("Jump", true);
			// The Attack event calls Click on the model's Receiver at once, and the unknown bool
			// Jump adds nothing.
			Assert.Equal(1, hits.count);
			Assert.Equal(2, animation["attack"].speed);
			Assert.True(animation.IsPlaying("attack"));
			helper.SetTrigger("Die");
			helper.SetTrigger("Idle");
			// Die must finish, so the Idle trigger does not replace it at once.
			Assert.Equal("Die", helper.currentAction.name);
			Engine.RunFrames(30);
			// Thirty frames let Die end, and the queued Idle then becomes current.
			Assert.Equal("Idle", helper.currentAction.name);
			Assert.True(animation.IsPlaying("idle"));
		}

		// The queued action that starts playing becomes the current one, whatever the default clip.
		[Fact]
		public void AnimationsHelperTakesTheQueuedActionThatStartsForCurrent()
		{
			Engine.RunFrames(10);
			var model = Obj("Model", Obj("Animal").transform);
			var animation = model.AddComponent<Animation>();
			foreach (var n in new[] { "die", "idle", "walk" })
				animation.clip = new AnimationClip { name = n };
			// The helper sits on the parent Animal and the Animation on its child.
			var helper = model.transform.parent.gameObject.AddComponent<AnimationsHelper>();
			helper.actions = new[] {
				new CharacterAction { name = "Die", animationName = "die", interrupt = true, mustEnd = true, speed = 2, events = new CharacterAction.AnimationEvent[0] },
				new CharacterAction { name = "Idle", animationName = "idle", events = new CharacterAction.AnimationEvent[0] } };
			helper.SetTrigger("Die");
			helper.SetTrigger("Idle");
			Engine.RunFrames(30);
			Assert.True(animation.IsPlaying("idle"));
			Assert.Equal("Idle", helper.currentAction.name);
		}

		[Fact]
		public void SwipePanelFollowsThePointerBetweenItsBorders()
		{
			Engine.RunFrames(10);
			var panel = Obj("Levels", null, typeof(RectTransform));
			panel.transform.position = new Vector3(500, 300, 0);
			var swipe = panel.AddComponent<SwipePanels.SwipePanelLevel>();
			swipe.speed = 10;
			swipe.leftBorderX = 100;
			Commands.Run("pointer 800 300 down");
			swipe.SetActiveSwipe(true);
			Commands.Run("pointer 600 900 move");
			Engine.RunFrames(100);
			// The panel keeps its offset from the pointer: pressed at 800 with the panel at 500, a
			// move to 600 takes it to 300, and the pointer's y is ignored.
			Assert.Equal(300, panel.transform.position.x, 2);
			Commands.Run("pointer 100 300 move");
			Engine.RunFrames(100);
			// Pointer 100 would put the panel at -200, so it stops at leftBorderX, 100.
			Assert.Equal(100, panel.transform.position.x);
			Commands.Run("pointer 2000 300 move");
			Engine.RunFrames(100);
			// Pointer 2000 would put the panel at 1700, so it stops at 960 on the right.
			Assert.Equal(960, panel.transform.position.x);
		}

		[Fact]
		public void ScrollViewArrowsPageThroughTheItems()
		{
			Engine.RunFrames(10);
			var view = Obj("ScrollView", null, typeof(RectTransform));
			var scroll = view.AddComponent<ScrollRect>();
			scroll.content = (RectTransform)Obj("Content", view.transform, typeof(RectTransform)).transform;
			var grid = Obj("Grid", scroll.content, typeof(RectTransform));
			grid.AddComponent<GridLayoutGroup>();
			for (int i = 0; i < 12; i++)
				Obj("Item", grid.transform, typeof(RectTransform));
			var helper = view.AddComponent<ScrollViewHelper>();
			Engine.RunFrames(1);
			helper.ScrollLeft();
			Engine.RunFrames(10);
			// ScrollLeft at the start stays at 0.
			Assert.Equal(0, scroll.horizontalNormalizedPosition);
			helper.ScrollRight();
			Engine.RunFrames(10);
			// One step right moves about a quarter of the way, so four more steps reach the end
			// and are held at 1.
			Assert.InRange(scroll.horizontalNormalizedPosition, 0.24f, 0.25f);
			for (int i = 0; i < 4; i++)
				helper.ScrollRight();
			Engine.RunFrames(10);
			Assert.InRange(scroll.horizontalNormalizedPosition, 0.99f, 1f);
		}

		[Theory]
		[InlineData(4, 80, 8)]
		[InlineData(3, 100, 10)]
		public void GridLayoutScalerShrinksTheTabsToFitTheBar(int shown, float cell, float spacing)
		{
			var bar = Obj("Tabs", null, typeof(RectTransform));
			// The bar stays inactive until the tabs are set, so the scaler works on the full list
			// once it is activated.
			bar.SetActive(false);
			((RectTransform)bar.transform).sizeDelta = new Vector2(344, 100);
			var grid = bar.AddComponent<GridLayoutGroup>();
			grid.spacing = new Vector2(10, 5);
			var scaler = bar.AddComponent<GridLayoutScaler>();
			var shop = Obj("Shop", bar.transform);
			// Unity does not wake components on an inactive object, so the ShopController added
			// here stays idle.
			shop.SetActive(false);
			scaler.shopCtrl = shop.AddComponent<ShopController>();
			scaler.shopCtrl.tabs = new List<ShopController.ShopTab>();
			for (int i = 0; i < 5; i++)
				scaler.shopCtrl.tabs.Add(new ShopController.ShopTab { show = i < shown });
			bar.SetActive(true);
			// 344 wide: four shown tabs give 4×80 + 3×8 = 344, so the cells and spacing shrink;
			// three tabs fit as 3×100 + 2×10 = 320, so the spacing of 10 is kept.
			Assert.Equal(new Vector2(cell, 100), grid.cellSize);
			Assert.Equal(new Vector2(spacing, 5), grid.spacing);
		}

		[Fact]
		public void UIModulesAreFoundByTypeAndShownOnlyWhenAvailable()
		{
			// Made in the boot scene, where no other UIController is, and kept as the menu loads.
			var uiObject = Obj("UIController");
			Object.DontDestroyOnLoad(uiObject);
			// The object stays inactive until its private module list is set through reflection,
			// so the controller starts up with that list.
			uiObject.SetActive(false);
			var ui = uiObject.AddComponent<UIController>();
			var module = Obj("Module", uiObject.transform).AddComponent<TestModule>();
			typeof(UIController).GetField("UIModules", NonPublic | Instance)
				.SetValue(ui, new List<UIModule> { module });
			uiObject.SetActive(true);
			Engine.RunFrames(1);
			Assert.Equal(1, module.inits);
			Assert.Same(module, UIController.GetUIModule<UIModule>());
			// A module type with no instance gives null.
			Assert.Null(UIController.GetUIModule<BossRaidUIModule>());
			module.Hide();
			module.availableNow = false;
			// With availableNow false, Show leaves the module hidden.
			module.Show();
			Assert.False(module.gameObject.activeSelf);
			module.availableNow = true;
			module.Show();
			Assert.True(module.gameObject.activeSelf);
		}
	}
}
