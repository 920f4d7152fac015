/*
 * Tests what an agent shows: cutscenes along three keys, animators tied to locomotion, touches,
 * particles and an animator state watcher. CutScene builds a fixed three-key path, with (0,0,0) to
 * (10,0,0) as the first leg and (10,0,10) as the end, and hangs the given timelines on the first
 * key only. Animated attaches animators to an AnimationModule on an agent. Each test plays or
 * drives these through Sim frames and reads positions, animator parameters or signal counts.
 */
using System.Collections.Generic;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.AI.Core.Msa.Module.CutsceneTimeline;
using Fentanor.Type;
using QuaneNia.AI.Core.Msa.Module.Animation;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCore
{
	/// <summary>What an agent shows: cutscenes, animators, touch, particles.</summary>
	public class PresenceTests : Sim
	{
		/// <summary>
		/// Timelines are placed on the first key only. The module is added before the agent joins
		/// the environment.
		/// </summary>
		CutSceneModule CutScene(Agent agent, params AbstractCutSceneTimeline[] firstKeyTimelines)
		{
			CutScene cutScene = new CutScene();
			foreach (Vector3 p in new[] { Vector3.zero, new Vector3(10f, 0f, 0f), new Vector3(10f, 0f, 10f) })
				cutScene.cutSceneKeys.Add(new CutSceneKey { position = p });
			cutScene.cutSceneKeys[0].timelines.AddRange(firstKeyTimelines);
			CutSceneModule module = new CutSceneModule(cutScene);
			agent.AddModule(module);
			env.AddAgent(agent);
			return module;
		}

		[Fact]
		public void ACutsceneMovesAlongItsSplineKeyByKeyWithItsTimelines()
		{
			Agent agent = Walker(Vector3.zero);
			Camera camera = new GameObject("eye").AddComponent<Camera>();
			// The camera rides on the actor, so field-of-view timelines reach it.
			camera.transform.SetParent(agent.actor.gameObject.transform, false);
			CameraFovTimeline fov = new CameraFovTimeline();
			fov.SetInterpolateData(AnimationCurve.Linear(0f, 0f, 1f, 1f), 60f, 30f, 1f);
			CutSceneModule cutScene = CutScene(agent, fov);
			Transform t = agent.actor.gameObject.transform;
			int keys = 0, ends = 0;
			cutScene.keyChanged.Bind(c => keys++);
			cutScene.cutSceneTerminate.Bind(c => ends++);

			cutScene.PlayCutScene();
			Run(0.5f);
			// Halfway through the 10-unit first leg after 0.5 s puts each leg at about 1 s.
			Assert.InRange(t.position.x, 4f, 6f);
			Assert.InRange(Mathf.Abs(t.position.z), 0f, 0.05f);
			// Field of view at about half the blend from 60 to 30, near 45.
			Assert.InRange(camera.fieldOfView, 40f, 50f);
			Run(1.2f);
			// After 1.7 s the first key has been passed once and the blend has finished exactly at
			// 30.
			Assert.Equal(1, keys);
			Assert.Equal(30f, camera.fieldOfView);
			Run(0.5f);

			Assert.Equal(1, ends);
			Assert.False(cutScene.isPlaying);
			// The cutscene ends once, about 2 s in, near the last key (10,0,10).
			Assert.InRange(Vector3.Distance(t.position, new Vector3(10f, 0f, 10f)), 0f, 0.5f);
		}

		[Fact]
		public void AFixedTimelineHoldsForItsTimeAndACurveTimelineFollowsItsCurve()
		{
			Agent agent = Walker(Vector3.zero);
			Camera camera = new GameObject("eye").AddComponent<Camera>();
			camera.transform.SetParent(agent.actor.gameObject.transform, false);
			RotationFixedTimeline turn = new RotationFixedTimeline { rotation = Quaternion.Euler(0f, 90f, 0f), interpolatedTime = 0.5f };
			// A fixed timeline jumps straight to its rotation and signals termination after
			// interpolatedTime.
			turn.SetFixedData(0f);
			CameraFovTimeline fov = new CameraFovTimeline();
			fov.SetAnimationData(AnimationCurve.Linear(0f, 60f, 1f, 20f));
			int turned = 0;
			turn.terminated.Bind(x => turned++);
			CutSceneModule cutScene = CutScene(agent, turn, fov);

			cutScene.PlayCutScene();
			Run(0.3f);
			Assert.Equal(0, turned);
			// At 0.3 s the turn is already complete but has not yet terminated.
			Assert.True(Quaternion.Euler(0f, 90f, 0f) == agent.actor.gameObject.transform.rotation);
			// The curve falls linearly from 60 to 20 over 1 s, so at 0.3 s it is near 48.
			Assert.InRange(camera.fieldOfView, 40f, 50f);
			Run(0.3f);

			// Termination comes between 0.3 s and 0.6 s, after the 0.5 s hold.
			Assert.Equal(1, turned);
		}

		[Fact]
		public void ADelayedTimelineStartsOnceWhenItsDelayHasPassed()
		{
			RotationFixedTimeline turn = new RotationFixedTimeline { rotation = Quaternion.Euler(0f, 90f, 0f), interpolatedTime = 0.5f, delay = 0.5f };
			turn.SetFixedData(0f);
			int started = 0;
			turn.started.Bind(x => started++);
			CutSceneModule cutScene = CutScene(Walker(Vector3.zero), turn);

			cutScene.PlayCutScene();
			Run(0.3f);
			// At 0.3 s the 0.5 s delay has not yet passed.
			Assert.Equal(0, started);
			Run(0.4f);

			// By 0.7 s the timeline has started, and only once.
			Assert.Equal(1, started);
		}

		[Fact]
		public void ACutsceneResetWhilePlayingPlaysAgainWhenItsModuleIsBack()
		{
			Agent agent = Walker(Vector3.zero);
			CutSceneModule cutScene = CutScene(agent);
			cutScene.PlayCutScene();
			Run(0.5f);
			// The module is removed mid-play and added back.
			agent.RemoveModule<CutSceneModule>();
			agent.AddModule(cutScene);
			int ends = 0;
			cutScene.cutSceneTerminate.Bind(c => ends++);

			cutScene.PlayCutScene();
			Run(2.2f);

			// A fresh play from the start runs the whole roughly 2 s path and ends once.
			Assert.Equal(1, ends);
		}

		[Fact]
		public void ACutscenePlayedFromAKeyHeadsForTheKeyAfterIt()
		{
			Agent agent = Walker(Vector3.zero);
			CutSceneModule cutScene = CutScene(agent);

			// Starting at key 1, (10,0,0), the walker heads for key 2 and its z is near halfway
			// after 0.5 s.
			cutScene.PlayCutScene(1);
			Run(0.5f);

			Assert.Equal(1, cutScene.currentKey);
			Assert.InRange(agent.actor.gameObject.transform.position.z, 4f, 6f);
		}

		[Fact]
		public void TheAnimatorFollowsTheLocomotionSpeedStepsAndStates()
		{
			Agent agent = Walker(Vector3.zero);
			Animator animator = agent.actor.gameObject.AddComponent<Animator>();
			AnimationCollection animations = new AnimationCollection { bindSpeed = true, listenChangedStates = true };
			animations.animators.Add(animator);
			// A step sets its animator bool and animator speed while locomotion speed is in its
			// range: walk covers 0.5 to 1.5 and run covers 1.5 to 2.5.
			animations.steps.Add(new LocomotionStep("walk", "Walk", 0.5f, 1.5f, 1f));
			animations.steps.Add(new LocomotionStep("run", "Run", 1.5f, 2.5f, 1.2f));
			AnimationModule animation = new AnimationModule(animations);
			agent.AddModule(animation);
			env.AddAgent(agent);
			int jumps = 0;
			animation.BindAnimationChanged("Jump", x => jumps++);
			LocomotionModule locomotion = agent.GetModule<LocomotionModule>();

			locomotion.Restore();
			locomotion.MoveTo(new Vector3(0f, 0f, 50f));
			// Acceleration is linear to top speed 2 over 1 s, so at 0.3 s speed is near 0.6, in
			// walk.
			Run(0.3f);
			Assert.True(animator.GetBool("Walk"));
			Run(1f);
			// The Jump state is played by hand to check BindAnimationChanged.
			animator.Play(Animator.StringToHash("Jump"), 0, 0f);
			Run(0.1f);

			// At 1.4 s, speed is near the top of 2, in run.
			Assert.InRange(locomotion.engine.speed, 1.9f, 2f);
			// bindSpeed copies the engine speed into the animator's Speed float.
			Assert.Equal(locomotion.engine.speed, animator.GetFloat("Speed"));
			Assert.True(animator.GetBool("Run"));
			Assert.False(animator.GetBool("Walk"));
			// The run step's animator speed of 1.2 is applied, and its name is kept as the last
			// trigger.
			Assert.Equal(1.2f, animator.speed);
			Assert.Equal("run", animation.lastTrigger);
			Assert.Equal(1, jumps);
		}

		AnimationModule Animated(Agent agent, AnimationCollection animations, params Animator[] animators)
		{
			animations.animators.AddRange(animators);
			AnimationModule animation = new AnimationModule(animations);
			agent.AddModule(animation);
			env.AddAgent(agent);
			return animation;
		}

		[Fact]
		public void ARandomizedAnimatorWithoutClipInformationStaysInItsState()
		{
			Animator animator = new GameObject("rider").AddComponent<Animator>();
			animator.Play(Animator.StringToHash("Idle"), 0, 0f);

			Animated(Body(Vector3.zero), new AnimationCollection { randomize = true }, animator);

			// Randomizing with no clip information leaves the animator in Idle.
			Assert.Equal(Animator.StringToHash("Idle"), animator.GetCurrentAnimatorStateInfo(0).fullPathHash);
		}

		[Fact]
		public void AnUnboundStepNoLongerFiresAtItsTopSpeed()
		{
			Agent agent = Walker(Vector3.zero, 3f);
			Animator animator = agent.actor.gameObject.AddComponent<Animator>();
			AnimationCollection animations = new AnimationCollection();
			animations.steps.Add(new LocomotionStep("walk", "Walk", 0.5f, 1.5f, 1f));
			animations.steps.Add(new LocomotionStep("run", "Run", 1.5f, 2.5f, 1.2f));
			AnimationModule animation = Animated(agent, animations, animator);
			LocomotionModule locomotion = agent.GetModule<LocomotionModule>();

			// With a top speed of 3, the walker later passes 2.5.
			animation.UnbindTriggerOnSpeed(1.5f);
			locomotion.Restore();
			locomotion.MoveTo(new Vector3(0f, 0f, 50f));
			Run(1.5f);

			Assert.True(locomotion.engine.speed > 2.5f);
			// With the 1.5 trigger unbound, Walk stays set and Run is never set.
			Assert.True(animator.GetBool("Walk"));
			Assert.False(animator.GetBool("Run"));
		}

		[Fact]
		public void RemovingTheFirstAnimatorGivesItsIdToTheNextOneAndItsClips()
		{
			Animator first = new GameObject("a").AddComponent<Animator>(), second = new GameObject("b").AddComponent<Animator>();
			AnimationCollection animations = new AnimationCollection();
			animations.stateToClipInformation.Add(new ClipInformation { name = "Idle", duration = 1f });
			animations.stateToClipInformation.Add(new ClipInformation { name = "Idle", duration = 2f });
			// The first animator has one state and the second has two.
			animations.numStatesPerAnimators.AddRange(new[] { 1, 2 });
			AnimationModule animation = Animated(Body(Vector3.zero), animations, first, second);

			// After removal, the second animator takes id 0 along with its clip of 2 s.
			animation.RemoveAnimator(first);
			animation.AddAnimator(new GameObject("c").AddComponent<Animator>());

			Assert.Equal(2f, animation.GetClipInformation(0, "Idle").duration);
			Assert.Equal(second, animation.GetClipInformation(0, "Idle").animator);
			// The animator added afterward brings no Idle clip, so only one remains.
			Assert.Single(animation.GetClipsInformation("Idle"));
		}

		[Fact]
		public void ATapOnTheAgentsContactBoxTouchesAndClicksIt()
		{
			GameObject eye = new GameObject("eye") { tag = "MainCamera" };
			eye.AddComponent<Camera>();
			// The camera is 10 units from the agent, within the clickable distance of 20.
			eye.transform.position = new Vector3(0f, 0f, -10f);
			TouchModule touch = new TouchModule(new Contact { scale = new Vector3(2f, 2f, 2f), clickableDistance = 20f });
			Agent agent = Body(Vector3.zero);
			agent.AddModule(touch);
			env.AddAgent(agent);
			List<string> log = new List<string>();
			touch.enterClickZone.Bind(x => log.Add("enter"));
			touch.touchDown.Bind(x => log.Add("down"));
			touch.touchUp.Bind(x => log.Add("up"));
			touch.touchClick.Bind(x => log.Add("click"));

			Frame();
			// A touch at (100,100) begins off the contact box and adds nothing.
			Input.SetTouch(0, new Vector2(100f, 100f), TouchPhase.Began);
			Frame();
			Input.SetTouch(0, new Vector2(Screen.width / 2f, Screen.height / 2f), TouchPhase.Began);
			Frame();
			Input.SetTouch(0, new Vector2(Screen.width / 2f, Screen.height / 2f), TouchPhase.Ended);
			Frame();

			// Entering the click zone comes on the first frame, then down, up and click from the
			// centre tap.
			Assert.Equal(new[] { "enter", "down", "up", "click" }, log);
		}

		[Fact]
		public void ParticlesPauseWithTheirAgentAndPlayWhenAnActiveAgentComesNear()
		{
			ParticleSystem emitter = new GameObject("fx").AddComponent<ParticleSystem>();
			// The emitter's time is expected to survive the pause and resume unchanged.
			emitter.time = 2f;
			Agent passive = Body(Vector3.zero);
			passive.AddModule(new ActivationModule(new Activation { frustumSize = 10f }));
			passive.AddModule(new ParticlesModule(new Particles { emitter = emitter }));
			env.AddAgent(passive);
			Run(0.1f);
			Assert.True(emitter.isPaused);

			// An active character 3 units away, inside the frustum of 10.
			Agent visitor = Walker(new Vector3(3f, 0f, 0f), 5f);
			visitor.AddModule(new ActivationModule(new Activation { activeCharacter = true, frustumSize = 10f }));
			env.AddAgent(visitor);
			Assert.True(RunUntil(() => !emitter.isPaused));
			Assert.False(emitter.isStopped);
			Assert.Equal(2f, emitter.time);

			visitor.GetModule<LocomotionModule>().Restore();
			// Walking out to x = 30 takes it past the frustum, and the emitter pauses again.
			visitor.GetModule<LocomotionModule>().MoveTo(new Vector3(30f, 0f, 0f));
			Assert.True(RunUntil(() => emitter.isPaused, 10f));
		}

		[Fact]
		public void TheStateWatcherRelaysTheAnimatorsStateChanges()
		{
			Animator animator = new GameObject("rider").AddComponent<Animator>();
			StateMachineWatcher watcher = ScriptableObject.CreateInstance<StateMachineWatcher>();
			animator.AddBehaviour(watcher);
			List<string> log = new List<string>();
			watcher.stateExit.Bind(s => log.Add("exit " + s.fullPathHash));
			watcher.stateEnter.Bind(s => log.Add("enter " + s.fullPathHash));

			animator.Play(Animator.StringToHash("Idle"), 0, 0f);
			animator.Play(Animator.StringToHash("Jump"), 0, 0f);

			// The first exit reports hash 0, because the animator starts without a state.
			Assert.Equal(new[] { "exit 0", "enter " + Animator.StringToHash("Idle"), "exit " + Animator.StringToHash("Idle"), "enter " + Animator.StringToHash("Jump") }, log);
		}
	}
}
