/*
 * Tests the agent modules beyond movement: a MindSetModule moving a PAD mood, mailboxes within a
 * team, tags set by watchers, reactive behaviours that chain actions, and pheromones dropped as
 * agents. Each test builds an agent with Body, adds the module and runs the environment briefly,
 * at about 30 steps a second. It then checks what changed.
 */
using System.Collections.Generic;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.AI.Core.Msa.Module.Reactive;
using Fentanor.AI.Core.Msa.Module.Tag;
using Fentanor.Enum;
using Fentanor.Type;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCore
{
	/// <summary>Mood, mail, tags, reactive behaviours and pheromones.</summary>
	public class ModuleTests : Sim
	{
		[Fact]
		public void AStimulusMovesTheMoodTowardItsTarget()
		{
			PAD pad = new PAD(0f, 0f, 0f);
			pad.RegisterMood("happy", new Vector3(1f, 1f, 0f));
			pad.RegisterMood("sad", new Vector3(-1f, -1f, 0f));
			MindSetModule mind = new MindSetModule(pad);
			Agent agent = Body(Vector3.zero);
			agent.AddModule(mind);
			env.AddAgent(agent);
			int moods = 0;
			mind.moodChanged.Bind(m => moods++);

			mind.Inject("happy", 0.5f);
			Run(0.1f);

			// Injecting happy at 0.5 moves the mood 0.5 along the unit direction to (1, 1, 0): 0.5
			// × 0.707 ≈ 0.354 on p and on a.
			Assert.Equal(0.354f, pad.p, 3);
			Assert.Equal(0.354f, pad.a, 3);
			Assert.Equal("happy", pad.nearestMoodName[0]);
			Assert.Equal(1, moods);
		}

		[Fact]
		public void AStimulusInjectedOnAMoodChangeIsFeltAtTheNextStep()
		{
			PAD pad = new PAD(0f, 0f, 0f);
			pad.RegisterMood("happy", new Vector3(1f, 1f, 0f));
			pad.RegisterMood("sad", new Vector3(-1f, -1f, 0f));
			MindSetModule mind = new MindSetModule(pad);
			Agent agent = Body(Vector3.zero);
			agent.AddModule(mind);
			env.AddAgent(agent);
			// Once happy is the nearest mood, the listener pushes 0.5 toward sad, and that push is
			// felt a step later.
			mind.moodChanged.Bind(m => { if (pad.nearestMoodName[0] == "happy") m.Inject("sad", 0.5f); });

			mind.Inject("happy", 0.5f);
			Run(0.1f);

			// From (0.354, 0.354), a move of 0.5 toward (-1, -1) lands back at 0 on both axes.
			Assert.Equal(0f, pad.p, 3);
			Assert.Equal(0f, pad.a, 3);
		}

		[Fact]
		public void MailReachesTheTeamAtTheNextStepAndAnAnswerComesBack()
		{
			Team team = env.AddTeam(new Team("crew"));
			MailboxModule[] boxes = new MailboxModule[3];
			for (int i = 0; i < 3; i++)
			{
				Agent agent = Body(Vector3.zero);
				agent.AddModule(boxes[i] = new MailboxModule());
				env.AddAgent(agent);
				// Only the first two agents join the team, so the third one shows that a broadcast
				// stays inside the team.
				if (i < 2) team.Add(agent);
			}
			int received = 0;
			boxes[1].received.Bind(m => received++);

			boxes[0].Broadcast(new Mail(boxes[0].Owner, "hi"));
			// Broadcast delivers nothing at once; the mail arrives at the next step.
			Assert.Equal(0, received);
			Run(0.1f);

			Assert.Equal(1, received);
			Assert.Equal(0, boxes[2].NumMails());
			Assert.Equal("hi", boxes[1].GetMessage().title);
			// The answer goes to the sender of the last mail, box 0.
			boxes[1].AnswerLastMail(new Mail(boxes[1].Owner, "hello"));
			Run(0.1f);
			Assert.Equal("hello", boxes[0].GetMessage().title);
		}

		/// <summary>A watcher as a game writes one: it tags an agent once it is beyond x = 5.</summary>
		class FarWatcher : TagWatcher
		{
			public FarWatcher(UpdateMethod method = UpdateMethod.ON_UPDATE) : base(method) { }
			public override void Evaluate(Agent owner, TagModule tags)
			{
				if (owner.GetModule<BodyModule>().Origin.x > 5f) tags.AddTag(tags.GetTagId("far"));
			}
		}

		[Fact]
		public void AWatcherTagsTheAgentAndTheTagSignalsFire()
		{
			TagModule tags = new TagModule(new TagCard { tags = new List<string> { "prey", "far" } });
			tags.AddTagWatcher(new FarWatcher());
			Agent agent = Body(Vector3.zero);
			agent.AddModule(tags);
			env.AddAgent(agent);
			int far = tags.GetTagId("far");
			// The card's tags start on the agent, so far is removed first to start clear while
			// prey stays.
			tags.RemoveTag(far);
			int added = 0;
			tags.BindTagAdded(far, t => added++);

			Run(0.1f);
			Assert.False(tags.HasTag(far));
			agent.GetModule<BodyModule>().SetOrigin(new Vector3(6f, 0f, 0f), Quaternion.identity);
			Run(0.1f);

			Assert.True(tags.HasTag(far));
			Assert.True(tags.HasTag(tags.GetTagId("prey")));
			// The watcher adds far on every step past x = 5, yet the added signal fires only once
			// because the tag is already held after the first add.
			Assert.Equal(1, added);
		}

		[Fact]
		public void EvaluatingAllWatchersRunsTheMoveWatchersToo()
		{
			TagModule tags = new TagModule(new TagCard { tags = new List<string> { "far" } });
			tags.AddTagWatcher(new FarWatcher(UpdateMethod.ON_MOVE));
			Agent agent = Body(new Vector3(6f, 0f, 0f));
			agent.AddModule(tags);
			env.AddAgent(agent);
			int far = tags.GetTagId("far");
			tags.RemoveTag(far);

			// No step runs here; this call alone evaluates the ON_MOVE watcher.
			tags.EvaluateAllWatchers();

			Assert.True(tags.HasTag(far));
		}

		/// <summary>A reactive behaviour that alternates between two actions, each naming the next.</summary>
		class PingPong : AbstractReactiveBehaviour
		{
			public List<string> log = new List<string>();
			public override void Initialize(Agent owner)
			{
				// Each action ends by naming the next one, so the module alternates between ping
				// and pong.
				bindAction(a => { log.Add("ping"); ActionTerminate("pong"); }, "ping");
				bindAction(a => { log.Add("pong"); ActionTerminate("ping"); }, "pong");
			}
		}

		[Fact]
		public void AReactiveBehaviourRunsOneActionAStepAndSwitches()
		{
			PingPong behaviour = new PingPong();
			Agent agent = Body(Vector3.zero);
			agent.AddModule(new ReactiveModule().AddBehavior(behaviour));
			env.AddAgent(agent);

			Run(0.1f);

			// About three steps fit in 0.1 s, with one action per step, starting at ping.
			Assert.Equal(new[] { "ping", "pong", "ping" }, behaviour.log);
		}

		/// <summary>A reactive behaviour that brings a PingPong into its module when it starts.</summary>
		class Recruiter : AbstractReactiveBehaviour
		{
			public PingPong recruit = new PingPong();
			public override void Initialize(Agent owner)
			{
				owner.GetModule<ReactiveModule>().AddBehavior(recruit);
				bindAction(a => { }, "wait");
			}
		}

		[Fact]
		public void ABehaviourAddedWhileTheModuleStartsRunsAndSoDoTheOthers()
		{
			Recruiter recruiter = new Recruiter();
			PingPong later = new PingPong();
			Agent agent = Body(Vector3.zero);
			agent.AddModule(new ReactiveModule().AddBehavior(recruiter).AddBehavior(later));
			env.AddAgent(agent);

			Run(0.1f);

			// The behaviour recruited during initialization and the one added after the recruiter
			// both run the same three actions.
			Assert.Equal(new[] { "ping", "pong", "ping" }, later.log);
			Assert.Equal(later.log, recruiter.recruit.log);
		}

		[Fact]
		public void APheromoneGrowsThenFadesAwayAndANearDropRestoresIt()
		{
			// The drop is made as an agent with the job trail.
			PheromoneModule.drop(env, 10f, 1f, 3f, 1f, new Vector3(2f, 0f, 2f), "trail", 0.5f);
			List<Agent> trail = env.GetJobByName("trail").Agents;
			Assert.Single(trail);
			Pheromone pheromone = trail[0].GetModule<PheromoneModule>().pheromone;

			Run(0.1f);
			Assert.Equal(3.0301f, pheromone.size, 3);
			Run(0.6f);
			// A drop 0.2 away from the first adds no new agent and sets the existing pheromone's
			// size back to 4.
			PheromoneModule.drop(env, 10f, 1f, 3f, 1f, new Vector3(2.2f, 0f, 2f), "trail", 0.5f);
			Assert.Single(trail);
			Assert.Equal(4f, pheromone.size);
			Run(0.8f);
			// The pheromone is still present 0.8 s after the second drop; 0.4 s later it is gone
			// from its job and from env.
			Assert.Single(env.agents);
			Run(0.4f);

			Assert.Empty(trail);
			Assert.Empty(env.agents);
		}
	}
}
