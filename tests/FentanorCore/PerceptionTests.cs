/*
 * Checks vision, audition and activation, whose answers come back from the environment's worker
 * thread through AiThreadDecorator. Watcher and Listener put an ON_UPDATE sense on a plain body
 * and add it to the environment. Tests then wait with RunUntil until enough answers have arrived.
 * One test pushes answers into the decorator's answersQueue by hand to fix their order within a
 * frame.
 */
using System.Collections.Generic;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.AI.Core.Msa.ThreadProxy;
using Fentanor.Enum;
using Fentanor.Type;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCore
{
	/// <summary>Sight, hearing and activation, answered by the worker thread.</summary>
	public class PerceptionTests : Sim
	{
		/// <summary>
		/// The field of view is a full angle: with 90, a target is seen only within 45 degrees of
		/// +z.
		/// </summary>
		VisionModule Watcher(Vector3 position, float range, float fieldOfView)
		{
			Agent agent = Body(position);
			VisionModule vision = new VisionModule(new Vision { visionSphereRadius = range, visionFieldOfView = fieldOfView, visionType = UpdateMethod.ON_UPDATE });
			agent.AddModule(vision);
			env.AddAgent(agent);
			return vision;
		}

		AuditionModule Listener(Vector3 position, float reception, float emission)
		{
			Agent agent = Body(position);
			// The sense hears agents within the reception range and is heard within the emission
			// range.
			AuditionModule audition = new AuditionModule(new Audition { receptionRange = reception, emissionRange = emission, auditionUpdateType = UpdateMethod.ON_UPDATE }, null);
			agent.AddModule(audition);
			env.AddAgent(agent);
			return audition;
		}

		[Fact]
		public void AnAgentSeesAndHearsOthersThroughTheWorkerThread()
		{
			VisionModule vision = Watcher(Vector3.zero, 10f, 90f);
			AuditionModule ears = Listener(Vector3.zero, 10f, 1f);
			// still sits 5 ahead, inside range and the cone. singer starts at (3,0,0), 90 degrees
			// off +z, so it is not in the first sight change.
			Agent still = Body(new Vector3(0f, 0f, 5f));
			env.AddAgent(still);
			Agent singer = Walker(new Vector3(3f, 0f, 0f), 1f);
			singer.AddModule(new AuditionModule(new Audition { emissionRange = 1f }, null));
			env.AddAgent(singer);
			singer.GetModule<LocomotionModule>().Restore();
			singer.GetModule<LocomotionModule>().MoveTo(new Vector3(3f, 0f, 6f));
			List<Agent> seen = new List<Agent>();
			vision.onSightChanged.Bind(seen.Add);

			// Waits both for a sight change and for the listener to hear singer.
			Assert.True(RunUntil(() => seen.Count > 0 && ears.NearAgents.Exists(t => t.v0 == singer.id)));
			Assert.Equal(new List<Agent> { still }, seen);
			// A visible target reports its distance: 5 here.
			Assert.Equal(5f, vision.IsOnSight(still), 3);
			// singer moves from 3 to about 6.7 units away, since (3,0,6) lies sqrt(9 + 36) from
			// the origin.
			Assert.InRange(ears.NearAgents.Find(t => t.v0 == singer.id).v1, 3f, 7f);
			// Pauses and resumes at the same instant once answers are flowing; the test ends on
			// this without an assertion.
			env.Pause(Time.realtimeSinceStartup);
			env.Resume(Time.realtimeSinceStartup);
		}

		[Theory]
		[InlineData(0f, 5f, true)]
		[InlineData(0f, 15f, false)]
		[InlineData(0f, -5f, false)]
		[InlineData(5f, 2f, false)]
		[InlineData(2f, 5f, true)]
		public void VisionKeepsToItsRangeAndFieldOfView(float x, float z, bool seen)
		{
			VisionModule vision = Watcher(Vector3.zero, 10f, 90f);
			Agent target = Body(new Vector3(x, 0f, z), 0.1f);
			env.AddAgent(target);
			int answers = 0;
			vision.synchronized.Bind(id => answers++);

			// Waits for at least three worker answers before reading sight.
			Assert.True(RunUntil(() => answers > 2));

			Assert.Equal(seen, vision.IsOnSight(target) > 0f);
		}

		[Fact]
		public void AWideBodyIsSeenOnceItsEdgeIsInRange()
		{
			VisionModule vision = Watcher(Vector3.zero, 10f, 90f);
			Agent wide = Body(new Vector3(0f, 0f, 12f), 3f);
			env.AddAgent(wide);
			int answers = 0;
			vision.synchronized.Bind(id => answers++);

			Assert.True(RunUntil(() => answers > 2));

			// The edge at 9 is within range, yet the reported value is 12, the distance to the
			// centre.
			Assert.Equal(12f, vision.IsOnSight(wide), 3);
		}

		[Fact]
		public void AnAnswerCallbackMayDropItselfWhileTheAnswersAreDispatched()
		{
			VisionModule vision = Watcher(Vector3.zero, 10f, 90f);
			AiThreadDecorator proxy = (AiThreadDecorator)env.Proxy;
			Signal.Signal<uint> once = new Signal.Signal<uint>();
			int calls = 0, answers = 0;
			// The handler removes its own signal while answers are being dispatched. One call,
			// with later answers still arriving, shows the removal held and dispatch went on.
			once.Bind(id => { calls++; proxy.RemoveMessageCallback(vision.Owner, MessageType.COMPUTE_VISION, once); });
			proxy.RegisterMessageCallback(vision.Owner, MessageType.COMPUTE_VISION, once);
			vision.synchronized.Bind(id => answers++);

			Assert.True(RunUntil(() => answers > 2));

			Assert.Equal(1, calls);
		}

		[Fact]
		public void AnOccluderBetweenHidesTheTarget()
		{
			byte[] cells = new byte[64 * 64];
			// Fills one full row of the 64 by 64 grid to form a wall across the map.
			for (int x = 0; x < 64; x++) cells[34 * 64 + x] = 1;
			env.occluderRawMap = new RawMap(cells, 64, 64, LineOfSight.CameraDepth);
			VisionModule vision = Watcher(Vector3.zero, 10f, 90f);
			Agent behind = Body(new Vector3(0f, 0f, 5f)), before = Body(new Vector3(1f, 0f, 1.5f));
			env.AddAgent(behind);
			env.AddAgent(before);

			Assert.True(RunUntil(() => vision.IsOnSight(before) > 0f));
			// Once the near target is seen, the far one has had 0.2 s more to be judged; -1 marks
			// a hidden target.
			Run(0.2f);

			Assert.Equal(-1f, vision.IsOnSight(behind));
		}

		[Fact]
		public void AWatcherThatLooksOnMovingPausesWithItsAgentBeforeItHasLegs()
		{
			Agent agent = Body(Vector3.zero);
			ActivationModule activation = new ActivationModule(new Activation { frustumSize = 10f });
			// The ON_MOVE watcher sits on a body without locomotion, and the agent is expected to
			// be inactive.
			agent.AddModule(new VisionModule(new Vision { visionSphereRadius = 10f, visionFieldOfView = 90f, visionType = UpdateMethod.ON_MOVE }));
			agent.AddModule(activation);
			env.AddAgent(agent);

			Run(0.1f);

			Assert.False(activation.active);
		}

		[Fact]
		public void AnAgentThatDropsItsOnMoveSightBeforeItHasLegsCanStillGetThem()
		{
			Agent agent = Walker(Vector3.zero);
			LocomotionModule legs = agent.GetModule<LocomotionModule>();
			// Keeps the removed locomotion to add back after the ON_MOVE sight is dropped.
			agent.RemoveModule<LocomotionModule>();
			agent.AddModule(new VisionModule(new Vision { visionSphereRadius = 10f, visionFieldOfView = 90f, visionType = UpdateMethod.ON_MOVE }));
			env.AddAgent(agent);
			Run(0.1f);

			agent.RemoveModule<VisionModule>();
			agent.AddModule(legs);
			legs.Restore();
			legs.MoveTo(new Vector3(0f, 0f, 2f));
			Run(0.5f);

			// Movement shows the returned legs still work.
			Assert.True(agent.actor.position.z > 0.1f);
		}

		[Fact]
		public void AnAgentReportedActiveThenInactiveInOneFrameStaysPaused()
		{
			ParticleSystem emitter = new GameObject("fx").AddComponent<ParticleSystem>();
			Agent passive = Body(Vector3.zero);
			passive.AddModule(new ActivationModule(new Activation { frustumSize = 10f }));
			passive.AddModule(new ParticlesModule(new Particles { emitter = emitter }));
			env.AddAgent(passive);
			Run(0.1f);
			Assert.True(emitter.isPaused);

			// The worker's answers of two passes of an active agent, in and out of reach.
			Queue<Message> answers = ((AiThreadDecorator)env.Proxy).answersQueue;
			// Both answers land within one frame; the later one decides, and the emitter stays
			// paused.
			answers.Enqueue(new Message(MessageType.COMPUTE_ACTIVATION, passive.id, 1));
			answers.Enqueue(new Message(MessageType.COMPUTE_ACTIVATION, passive.id, 0));
			Run(0.1f);

			Assert.True(emitter.isPaused);
		}

		[Fact]
		public void AFailureOnTheWorkerIsLoggedAndTheEnvironmentStillQuits()
		{
			List<LogType> logged = new List<LogType>();
			// The lock guards the list, which is also read from RunUntil's done check.
			Application.LogCallback onLog = (c, s, t) => { lock (logged) logged.Add(t); };
			Application.logMessageReceived += onLog;
			// An agent with no body or actor, whose vision pass is expected to fail on the worker
			// and be logged as an exception.
			Agent blind = new Agent();
			blind.AddModule(new VisionModule(new Vision { visionType = UpdateMethod.ON_UPDATE }));
			env.AddAgent(blind);

			bool failed = RunUntil(() => { lock (logged) return logged.Contains(LogType.Exception); });
			// The handler is removed before asserting so it does not outlive the test.
			Application.logMessageReceived -= onLog;

			Assert.True(failed);
		}

		[Fact]
		public void ANavigationZoneBringsAStrayWalkerBackToItsAxis()
		{
			Agent agent = Walker(new Vector3(3f, 0f, 0f));
			NavigationModule navigation = new NavigationModule(new Gps());
			agent.AddModule(navigation);
			env.AddAgent(agent);
			// A capsule along z from 0 to 40 with radius 1; the walker starts 2 units off its
			// axis.
			Fentanor.Collections.Graph<Fentanor.Type.Shape.Capsule> zone = new Fentanor.Collections.Graph<Fentanor.Type.Shape.Capsule>(true);
			zone.AddNode(new Fentanor.Collections.GraphNode<Fentanor.Type.Shape.Capsule>(new Fentanor.Type.Shape.Capsule(Vector3.zero, new Vector3(0f, 0f, 40f), 1f)));
			zone.Nodes[0].DataContainer.Set<float>("orientationCorrectionScale", 3f);
			LocomotionModule locomotion = agent.GetModule<LocomotionModule>();

			navigation.NavigationZone(zone);
			locomotion.Restore();
			locomotion.MoveForward();

			// Being within 1 of the axis means the walker is inside the capsule, and z > 0 shows
			// it kept moving forward.
			Assert.True(RunUntil(() => Mathf.Abs(agent.actor.position.x) < 1f, 10f));
			Assert.True(agent.actor.position.z > 0f);
		}
	}
}
