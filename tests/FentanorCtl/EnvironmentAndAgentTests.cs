/*
 * Runs the shared AI scene on the simulated player loop and checks the environment and its agents.
 * The environment registers under its layer and steps during frames. It loads layer effects,
 * behaviour trees, an occluder map, jobs and teams, and stops its worker thread when the loop
 * quits. Agents get only the modules their flags ask for, plus their blackboard data, job and
 * team. They join only the environment whose layer id they name and leave it when destroyed. A
 * follower is run long enough to check that it heads for the guard and stays near it.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Fentanor.AI.Behaviour;
using Fentanor.AI.Controller;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Collections;
using Fentanor.Type;
using Player.Scenes;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCtl
{
	public class EnvironmentAndAgentTests : AiWorld
	{
		[Fact]
		public void EnvironmentRunsWithItsFilesJobsAndTeamsAndEndsAtQuit()
		{
			StartAi(12);
			Assert.Same(env, EnvironmentManager.instance.GetEnvironment(AiScene.LAYER));
			int steps = 0;
			// Counts environment steps through the updated event so they can be compared with the
			// number of frames run.
			env.updated.Bind(e => steps++);
			PlayerLoop.RunFrames(30);
			Assert.InRange(steps, 10, 16);

			LogicLayer ground = env.FindLayer(LogicLayerChannelEnum.FX, 0f);
			Assert.Equal("mud", ground.GetLayerEffectName(ground.GetLayerEffectId(new Vector3(3f, 0f, 7.5f))));
			Assert.Equal("grass", ground.GetLayerEffectName(ground.GetLayerEffectId(new Vector3(3f, 0f, 3f))));
			Assert.True(Provider<BehaviourTree>.instance.Contains("guard"));
			Assert.False(env.occluderRawMap.TestLineOfSight(6f, 8f, 14f, 8f));
			Assert.True(env.occluderRawMap.TestLineOfSight(6f, 14f, 14f, 14f));
			Assert.Equal(1, env.NumJobs());
			Assert.Equal(1, env.NumTeams());

			// The worker thread is private, so reflection reads the _thread field to check that it
			// runs before the quit and has stopped after it.
			Thread worker = (Thread)env.Proxy.GetType().GetField("_thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(env.Proxy);
			Assert.True(worker.IsAlive);
			PlayerLoop.Quit();
			Assert.False(worker.IsAlive);
			Assert.Null(EnvironmentManager.instance.GetEnvironment(AiScene.LAYER));
			Assert.Equal(0, env.NumAgents);
		}

		[Fact]
		public void AgentsGetTheFlaggedModulesTheirDataJobAndTeam()
		{
			StartAi(1);
			Agent guard = env.GetAgentByTag("guard");
			Assert.Same(AgentOf("Guard"), guard);
			Assert.Equal(3, env.NumAgents);
			Assert.NotNull(guard.GetModule<BodyModule>());
			Assert.NotNull(guard.GetModule<LocomotionModule>());
			Assert.NotNull(guard.GetModule<NavigationModule>());
			Assert.NotNull(guard.GetModule<VisionModule>());
			Assert.NotNull(guard.GetModule<BehaviourModule>());
			Assert.Null(guard.GetModule<AnimationModule>());
			Assert.Equal(5f, guard.GetModule<BlackboardModule>().data.Get<float>("hp"));
			Assert.Contains(guard, env.GetJobByName("miner").Agents);
			Assert.Contains(guard, env.GetTeamByName("red").Agents);
			Assert.Null(AgentOf("Rock").GetModule<NavigationModule>());

			// The follower's post-creation hook ran once and removed itself.
			PlayerLoop.RunFrame();
			GameObject follower = GameObject.Find("Follower");
			Assert.Null(follower.GetComponent<FollowerController>());
			ReactiveModule reactive = AgentOf("Follower").GetModule<ReactiveModule>();
			Assert.IsType<FollowAgentBehaviour>(Assert.Single(reactive.behaviours));
		}

		[Fact]
		public void AnAgentJoinsOnlyTheEnvironmentOfItsLayer()
		{
			StartAi(1);
			GameObject stray = Scene.Object("Stray");
			stray.layer = AiScene.LAYER;
			AgentController strayAgent = stray.AddComponent<AgentController>();
			strayAgent.modules = AbstractAgentController.ModulesEnum.Body;
			stray.SetActive(true);
			PlayerLoop.RunFrame();
			// The stray sits on the environment's layer but leaves environmentLayerId unset, and
			// it gets no agent. The second object below sets only the id and does join, so the id
			// field decides membership.
			Assert.Null(strayAgent.agent);
			Assert.Equal(3, env.NumAgents);

			GameObject second = Scene.Object("Second");
			AgentController secondAgent = second.AddComponent<AgentController>();
			secondAgent.modules = AbstractAgentController.ModulesEnum.Body;
			secondAgent.environmentLayerId = AiScene.LAYER;
			// The environment has a single job, so a job index of 2 is expected to leave the agent
			// with no job.
			secondAgent.jobIndex = 2;
			second.SetActive(true);
			PlayerLoop.RunFrame();
			Assert.True(env.HasAgent(secondAgent.agent));
			Assert.Null(secondAgent.agent.job);

			Object.Destroy(second);
			PlayerLoop.RunFrame();
			Assert.False(env.HasAgent(secondAgent.agent));
		}

		[Fact]
		public void TheFollowerHeadsForItsLeaderAndKeepsClose()
		{
			StartAi(1);
			Agent guard = AgentOf("Guard"), follower = AgentOf("Follower");
			int steps = 0;
			Vector3 target = Vector3.zero;
			// Records the follower's target once, at the end of the second step, so the check
			// below sees an early target rather than a later one.
			env.updateEnded.Bind(e => { if (++steps == 2) target = ((Fentanor.AI.Core.Actor)follower.actor).target; });
			PlayerLoop.RunFrames(20);
			Assert.True(steps >= 2);
			Assert.True(Vector3.Distance(target, new Vector3(2f, 0f, 2f)) < 0.5f, "target " + target);

			// After 600 more frames the follower must be neither on top of the guard nor farther
			// than 4.5 from it.
			PlayerLoop.RunFrames(600);
			Assert.InRange(Vector3.Distance(follower.actor.position, guard.actor.position), 0.5f, 4.5f);
		}
	}
}
