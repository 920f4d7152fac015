/*
 * Tests for the Ownion context framework through the main scene and small test classes. They cover
 * when services start and stop, how a nested context receives events, how a nested context takes
 * over when the main context goes, model state listeners, mediators waiting on models, and timer
 * timing against PlayerLoop.frameTime. PingController records in static fields each event it runs
 * and the dispatcher it ran on. The tests clear that record before they count entries in it. Tests
 * that change frameTime put it back to 1/60 s in a finally block, because the value is static.
 */
using System.Collections.Generic;
using Ownion.Context;
using Ownion.Controller;
using Ownion.Event;
using Ownion.EventDispatcher;
using Ownion.Mediator;
using Ownion.Model;
using Ownion.Type;
using Player.Scenes;
using Prisaro.Context;
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using Xunit;
using ZalriRo.Model;

namespace Tests.Ownion
{
	public class ContextTests : World
	{
		/// <summary>
		/// Event id for the ping, taken once from the id provider.
		/// </summary>
		static readonly int PING = EventIdProvider.GetNextId("TEST_PING");

		/// <summary>
		/// Its static record is kept across instances, so the tests clear it before counting.
		/// </summary>
		class PingController : AbstractController
		{
			public static List<int> heard = new List<int>();
			public static Dispatcher used;
			public override void CreationComplete() { }
			public override void Reset() { }
			public override void Execute() { heard.Add(evt.id); used = Dispatcher; }
		}

		/// <summary>A nested context of the test, as a level scene would add one.</summary>
		class LevelContext : AbstractContext
		{
			/// <summary>
			/// Binds the ping to PingController and hooks the scene "Level2"; the dispatch tests
			/// expect that scene to be loaded.
			/// </summary>
			public override void Bind() { BindController<PingController>(PING).HookScene("Level2"); }
		}

		class WaitingMediator : AbstractMediator
		{
			public int ready = 0;
			/// <summary>
			/// Waits on PerformanceModel, so ModelsReady runs only once that model is ready.
			/// </summary>
			public override void Initialize() { WaitModel<PerformanceModel>(); }
			public override void ModelsReady() { ready++; }
		}

		class TimerMediator : AbstractTimerMediator
		{
			public int ticks = 0;
			public Timer timer;
			/// <summary>
			/// Registers a looping 0.5 s timer that counts its ticks.
			/// </summary>
			public override void Initialize() { timer = RegisterNewEvent(0.5f, true, t => ticks++); }
		}

		[Fact]
		public void ContextStartsServicesTwoFramesAfterStartAndStopsThemOnDestroy()
		{
			MainContext main = MainScene.Build();
			PerformanceModel model = main.models.GetModel<PerformanceModel>();
			// After two frames the model is still initializing, and it becomes ready on the third.
			PlayerLoop.RunFrames(2);
			Assert.Equal(ModelState.INITALIZE, model.state);
			PlayerLoop.RunFrame();
			Assert.Equal(ModelState.READY, model.state);
			// The performance preference is written only when the player quits, when the context
			// is destroyed.
			Assert.False(PlayerPrefs.HasKey("GL_perf_lvl"));
			PlayerLoop.Quit();
			Assert.True(PlayerPrefs.HasKey("GL_perf_lvl"));
			Assert.Null(ContextHandler.GetInstance().CurrentContext);
		}

		[Fact]
		public void DispatchRunsControllersOfSlavesAndBroadcastRunsOnlyCallbacks()
		{
			MainContext main = MainScene.Build();
			GameObject level = Scene.Object("Level");
			level.AddComponent<LevelContext>();
			level.SetActive(true);
			List<int> callbacks = new List<int>();
			level.GetComponent<LevelContext>().dispatcher.BindCallback(PING, e => callbacks.Add(e.id));
			PingController.heard.Clear();

			// A Dispatch on the main context runs the nested context's controller each time but
			// none of its callbacks.
			main.dispatcher.Dispatch(new MVCEvent(PING));
			main.dispatcher.Dispatch(new MVCEvent(PING));
			Assert.Equal(new[] { PING, PING }, PingController.heard);
			Assert.Empty(callbacks);
			Assert.Equal(1, SceneManager.sceneCount);
			Assert.Equal("Level2", SceneManager.GetSceneAt(0).name);

			// BroadcastDown reaches the nested callback and runs no controller.
			main.dispatcher.BroadcastDown(new MVCEvent(PING));
			Assert.Equal(new[] { PING }, callbacks);
			Assert.Equal(2, PingController.heard.Count);
		}

		[Fact]
		public void WhenTheMainContextGoesItsSlaveTakesOverWithItsControllersAndDispatcher()
		{
			MainContext main = MainScene.Build();
			GameObject go = Scene.Object("Level");
			LevelContext level = go.AddComponent<LevelContext>();
			go.SetActive(true);
			PlayerLoop.RunFrames(3);
			PingController.heard.Clear();
			main.dispatcher.Dispatch(new MVCEvent(PING));
			Assert.Same(main.dispatcher, PingController.used);

			// After the main context is destroyed and a frame runs, the nested context's
			// dispatcher runs the controller and is the one the controller sees.
			Object.Destroy(main.gameObject);
			PlayerLoop.RunFrame();
			level.dispatcher.Dispatch(new MVCEvent(PING));
			Assert.Equal(2, PingController.heard.Count);
			Assert.Same(level.dispatcher, PingController.used);
		}

		[Fact]
		public void QuitRemovesTwoNestedContextsWithoutError()
		{
			MainScene.Build();
			for (int i = 0; i < 2; ++i)
				Scene.Object("Level" + i).AddComponent<LevelContext>().gameObject.SetActive(true);
			PlayerLoop.RunFrames(3);
			List<LogType> logged = new List<LogType>();
			// Records the type of each log message while quitting, and stops listening in the
			// finally block.
			Application.LogCallback seen = (c, s, t) => logged.Add(t);
			Application.logMessageReceived += seen;
			try { PlayerLoop.Quit(); }
			finally { Application.logMessageReceived -= seen; }
			Assert.DoesNotContain(LogType.Exception, logged);
		}

		[Fact]
		public void AStateListenerThatBindsAgainHearsTheNextChange()
		{
			MainContext main = MainScene.Build();
			PerformanceModel model = main.models.GetModel<PerformanceModel>();
			List<ModelState> heard = new List<ModelState>();
			System.Action<ModelState> follow = null;
			// The listener binds itself again each time it is called. One entry per change, READY
			// then DESTROY, shows that rebinding neither loses the next change nor repeats it.
			follow = state => { heard.Add(state); model.stateChanged.Bind(follow); };
			model.stateChanged.Bind(follow);
			PlayerLoop.RunFrames(3);
			model.state = ModelState.DESTROY;
			Assert.Equal(new[] { ModelState.READY, ModelState.DESTROY }, heard);
		}

		[Fact]
		public void MediatorGetsModelsReadyOnceWhenItsModelIsReady()
		{
			MainScene.Build();
			GameObject go = Scene.Object("Waiting");
			WaitingMediator mediator = go.AddComponent<WaitingMediator>();
			go.SetActive(true);
			// Two frames are not enough for the model. After five more, ModelsReady has run
			// exactly once.
			PlayerLoop.RunFrames(2);
			Assert.Equal(0, mediator.ready);
			PlayerLoop.RunFrames(5);
			Assert.Equal(1, mediator.ready);
		}

		[Fact]
		public void TimerTicksThenStopsAndALoopTimerLoops()
		{
			MainScene.Build();
			PlayerLoop.RunFrame();
			// With 0.25 s frames, the 20 frames below are 5 s of timer time.
			PlayerLoop.frameTime = 0.25f;
			try
			{
				Timer once = new Timer(3f, 1f, false);
				Timer loop = new Timer(1f, true);
				int ticks = 0, stops = 0, loops = 0;
				once.ticked.Bind(t => ticks++);
				once.stopped.Bind(t => stops++);
				loop.looped.Bind(t => loops++);
				once.Start();
				loop.Start();
				PlayerLoop.RunFrames(20);
				// The one-shot timer ticks three times, stops once and is no longer running. The 1
				// s loop timer loops at least four times.
				Assert.Equal(3, ticks);
				Assert.Equal(1, stops);
				Assert.False(once.isRunning);
				Assert.True(loops >= 4);
				loop.Stop();
				int before = loops;
				// Eight more frames, 2 s, bring no more loops after Stop.
				PlayerLoop.RunFrames(8);
				Assert.Equal(before, loops);
			}
			finally { PlayerLoop.frameTime = 1f / 60f; }
		}

		[Fact]
		public void TimersGoOnWhenTheFrameRateRises()
		{
			MainScene.Build();
			PlayerLoop.RunFrame();
			PlayerLoop.frameTime = 0.25f;
			try
			{
				Timer timer = new Timer(10f, false);
				timer.Start();
				PlayerLoop.RunFrames(2);
				// Two 0.25 s frames, then one 0.05 s frame: 0.25/2 + 0.05/2 = 0.15 s is added.
				float before = timer.totalTime;
				PlayerLoop.frameTime = 0.05f;
				PlayerLoop.RunFrame();
				// From the middle of a 0.25 s frame to the middle of a 0.05 s one.
				Assert.Equal(0.15f, timer.totalTime - before, 3);
			}
			finally { PlayerLoop.frameTime = 1f / 60f; }
		}

		[Fact]
		public void TimerMediatorStartsItsTimerAFrameLaterAndStopsItOnDestroy()
		{
			MainScene.Build();
			GameObject go = Scene.Object("Timed");
			TimerMediator mediator = go.AddComponent<TimerMediator>();
			go.SetActive(true);
			PlayerLoop.RunFrame();
			// The mediator's timer is not running after the first frame, it ticks within the next
			// 61 frames, about one second, and it stops once its object is destroyed.
			Assert.False(mediator.timer.isRunning);
			PlayerLoop.RunFrames(61);
			Assert.True(mediator.ticks >= 1);
			Object.Destroy(go);
			PlayerLoop.RunFrame();
			Assert.False(mediator.timer.isRunning);
		}
	}
}
