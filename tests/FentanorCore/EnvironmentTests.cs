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
		public void F1_StepsAtItsFrequencyAndRunsTimers()
		{
			PlayerLoop.frameTime = 0.017f;
			int steps = 0, stopped = 0;
			env.updated.Bind(e => steps++);
			Timer timer = new Timer(1f, false, env);
			timer.stopped.Bind(t => stopped++);
			timer.Start();

			Run(2f);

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
			Assert.InRange(steps, 14, 15);
		}

		[Fact]
		public void AnAgentRefusesASecondModuleOfTheSameType()
		{
			Agent agent = Body(Vector3.zero);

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

			set.SetNearAgentList(env, new List<uint> { 999999u, b.id, a.id }, new List<float> { 1f, 2f, 3f });

			Assert.Equal(2, set.Count);
			Assert.Equal(b, set[0]);
			Assert.Equal(a, set[1]);
			Assert.Equal(3f, set.GetDistance(a));
		}
	}
}
