/*
 * Tests the Environment's stepping, pausing and timers. They also check how agents hold modules,
 * jobs, teams and near-agent sets. Each test works on env with the Body and Run helpers of Sim.
 */
using System.Collections.Generic;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Type;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCore
{
	public class EnvironmentTests : Sim
	{
		[Fact]
		public void StepsAtItsFrequencyAndRunsTimers()
		{
			PlayerLoop.frameTime = 0.017f;
			int steps = 0, stopped = 0;
			env.updated.Bind(e => steps++);
			Timer timer = new Timer(1f, false, env);
			timer.stopped.Bind(t => stopped++);
			timer.Start();

			Run(2f);

			// 0.017 s frames give about 118 frames in 2 s, but the environment steps about 30
			// times a second, hence 58 to 60 steps; the 1 s timer stops exactly once.
			Assert.InRange(steps, 58, 60);
			Assert.Equal(1, stopped);
		}

		[Fact]
		public void APausedEnvironmentDoesNotStepUntilResumed()
		{
			int steps = 0;
			env.updated.Bind(e => steps++);
			env.Pause(Time.realtimeSinceStartup);
			Run(0.5f);
			Assert.Equal(0, steps);

			env.Resume(Time.realtimeSinceStartup);
			Run(0.5f);
			// 0.5 s at about 30 steps a second gives 14 or 15 steps.
			Assert.InRange(steps, 14, 15);
		}

		[Fact]
		public void AStepReportsTheTimeSinceThePreviousStepWhenFramesAreFaster()
		{
			PlayerLoop.frameTime = 0.017f;
			List<float> deltas = new List<float>();
			env.updated.Bind(e => deltas.Add(e.fixedDeltaTime));

			Run(0.5f);

			// Steps come about every 0.033 s, roughly two frames, so fixedDeltaTime reports that
			// span and not a single 0.017 s frame.
			Assert.InRange(deltas[deltas.Count - 1], 0.03f, 0.04f);
		}

		[Fact]
		public void AnEnvironmentResumedBeforeItsFirstUpdateStepsAtOnce()
		{
			Run(1f);
			env.Dispose();
			env = new Environment(64, 5, 0) { skippedFrames = 0 };
			env.Start();
			env.Resume(Time.realtimeSinceStartup);
			int steps = 0;
			env.updated.Bind(e => steps++);

			Run(0.5f);

			Assert.InRange(steps, 14, 15);
		}

		[Fact]
		public void ARemovedAgentsBodyIsBackToItsDefaults()
		{
			Body body = new Body { shape = Fentanor.Enum.Shape.BOX, boxSize = new Vector3(2f, 4f, 6f) };
			Agent agent = new Agent();
			agent.AddModule(new BodyModule(Vector3.zero, Quaternion.identity, body));
			env.AddAgent(agent);
			body.SetOffset(Vector3.up);

			env.RemoveAgent(agent);

			// Removing the agent resets its Body: BOX goes back to SPHERE, the radius back to 1
			// and the offset set above back to zero.
			Assert.Equal(Fentanor.Enum.Shape.SPHERE, body.shape);
			Assert.Equal(1f, body.boundingBoxRadius);
			Assert.Equal(Vector3.zero, body.currentOffset);
		}

		[Fact]
		public void AnAgentRefusesASecondModuleOfTheSameType()
		{
			Agent agent = Body(Vector3.zero);

			// Body already gave the agent a BodyModule, so a second one throws and the agent keeps
			// a single module.
			Assert.Throws<UnityException>(() => agent.AddModule(new BodyModule(Vector3.one, Quaternion.identity, new Body())));
			Assert.Single(agent.modules);
		}

		[Fact]
		public void AnAgentHoldsOneJobAndOneTeamAtATime()
		{
			Agent agent = Body(Vector3.zero);
			Job farmer = env.AddJob(new Job("farmer")), miller = env.AddJob(new Job("miller"));
			Team red = env.AddTeam(new Team("red")), blue = env.AddTeam(new Team("blue"));

			farmer.Apply(agent);
			miller.Apply(agent);
			red.Add(agent);
			blue.Add(agent);

			// A second job or a second team replaces the first, so farmer and red end up empty.
			Assert.Empty(farmer.Agents);
			Assert.Equal(new[] { agent }, miller.Agents);
			Assert.Empty(red.Agents);
			Assert.Equal(blue, agent.team);
		}

		[Fact]
		public void ANearAgentSetSkipsUnknownIdsAndKeepsTheOthersInOrder()
		{
			Agent a = Body(Vector3.zero), b = Body(Vector3.one);
			env.AddAgent(a);
			env.AddAgent(b);
			AgentSet set = new AgentSet();

			// 999999 matches no agent and is dropped together with its distance of 1; b keeps 2
			// and a keeps 3, in the given order.
			set.SetNearAgentList(env, new List<uint> { 999999u, b.id, a.id }, new List<float> { 1f, 2f, 3f });

			Assert.Equal(2, set.Count);
			Assert.Equal(b, set[0]);
			Assert.Equal(a, set[1]);
			Assert.Equal(3f, set.GetDistance(a));
		}

		[Fact]
		public void ANearAgentSetGivenOtherAgentsMatchesThoseAgents()
		{
			Agent a = Body(Vector3.zero), b = Body(Vector3.one);
			env.AddAgent(a);
			env.AddAgent(b);
			AgentSet set = new AgentSet();
			set.SetNearAgentList(env, new List<uint> { a.id, b.id }, new List<float> { 1f, 2f });

			// Assigning agents keeps only the agents given, here b alone.
			set.agents = new List<Agent> { b };

			Assert.Equal(1, set.Count);
			Assert.Equal(b, set[0]);
		}

		[Fact]
		public void AClonedNearAgentSetHoldsTheAgentsAndLeavesTheOriginalAlone()
		{
			Agent a = Body(Vector3.zero), b = Body(Vector3.one);
			env.AddAgent(a);
			env.AddAgent(b);
			AgentSet set = new AgentSet();
			set.SetNearAgentList(env, new List<uint> { a.id, b.id }, new List<float> { 1f, 2f });

			AgentSet clone = set.Clone();
			Assert.Equal(2, clone.Count);
			clone.SetNearAgentList(env, new List<uint> { b.id }, new List<float> { 2f });

			// Changing the clone leaves a and b in the original set.
			Assert.Equal(new[] { a, b }, new[] { set[0], set[1] });
		}
	}
}
