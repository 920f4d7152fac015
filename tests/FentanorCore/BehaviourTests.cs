/*
 * Each test parses a behaviour tree from JSON with BehaviourParser, fetches it from
 * Provider<BehaviourTree> by name and hands it to a BehaviourModule on an agent. It then advances
 * the simulation with Run and checks what the action nodes logged or read. Actions are looked up
 * by name in Provider<ActionBehaviourNode>, so a tree can name an action before that action is
 * registered. Behave is the shared setup: it registers A, B and C against this test's log, names
 * each tree from the static counter and adds the agent to env.
 */
using System.Collections.Generic;
using Fentanor.AI.Core;
using Fentanor.AI.Core.Msa;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Collections;
using Fentanor.Parser;
using UnityEngine;
using Xunit;

namespace Tests.FentanorCore
{
	/// <summary>Behaviour trees read from JSON, run by an agent's behaviour module.</summary>
	public class BehaviourTests : Sim
	{
		/// <summary>An action as a game registers one: it records its runs and succeeds or fails.</summary>
		class Act : ActionBehaviourNode
		{
			readonly List<string> _log;
			readonly string _name;
			readonly bool _succeeds;
			public Act(List<string> log, string name, bool succeeds) { _log = log; _name = name; _succeeds = succeeds; }
			public override void Start() { _log.Add(_name); }
			public override void Step() { }
			/// <summary>
			/// A failing act calls Fail and still returns true, so it finishes at once but counts
			/// as a failure for its parent node.
			/// </summary>
			public override bool Complete() { if (!_succeeds) Fail(); return true; }
			/// <summary>
			/// Gives a new node with the same log, name and outcome, so every copy made from the
			/// registered node still writes to this test's log.
			/// </summary>
			public override ActionBehaviourNode Clone() { return new Act(_log, _name, _succeeds); }
		}

		/// <summary>
		/// Static, so tree names stay distinct across tests (tree0, tree1 and so on); the seeker
		/// test rebuilds the last name from _trees - 1.
		/// </summary>
		static int _trees = 0;
		readonly List<string> log = new List<string>();

		/// <summary>Registers the actions, parses a tree of this root and runs it on a new walker.</summary>
		Agent Behave(string root, string vars = "{}", string knowledge = "{}", params string[] failing)
		{
			// Registered again on each call so that A, B and C log into this test's list; with
			// failing = {"B"}, B fails while A and C succeed.
			foreach (string name in new[] { "A", "B", "C" })
				Provider<ActionBehaviourNode>.instance.Register(name, new Act(log, name, System.Array.IndexOf(failing, name) < 0));
			string tree = "tree" + _trees++;
			// For the first call with the defaults this parses
			// {"behaviours":[{"name":"tree0","var":{},"knowledge":{},"root":...}]}.
			BehaviourParser.Parse("{\"behaviours\":[{\"name\":\"" + tree + "\",\"var\":" + vars + ",\"knowledge\":" + knowledge + ",\"root\":" + root + "}]}");
			Agent agent = Walker(Vector3.zero);
			agent.AddModule(new BehaviourModule(Provider<BehaviourTree>.instance.Get(tree)));
			env.AddAgent(agent);
			return agent;
		}

		[Fact]
		public void ATreeFromJsonWaitsThenRunsItsAction()
		{
			Behave("{\"sequence\":[{\"wait\":0.5},{\"action\":\"A\"}]}");

			// 0.4 s is still inside the 0.5 s wait, so nothing has run yet; the tree starts over
			// after each pass, and by 2.1 s in all A has run three times.
			Run(0.4f);
			Assert.Empty(log);
			Run(1.7f);
			Assert.Equal(new List<string> { "A", "A", "A" }, log);
		}

		[Theory]
		[InlineData("sequence", "B")]
		[InlineData("select", "A")]
		public void ASequenceStopsAtItsFirstFailureAndASelectorAtItsFirstSuccess(string kind, string failing)
		{
			Behave("{\"" + kind + "\":[{\"action\":\"A\"},{\"action\":\"B\"},{\"action\":\"C\"}]}", "{}", "{}", failing);

			Run(0.3f);

			// Sequence with B failing: A succeeds, B fails, the sequence ends and the tree
			// restarts, giving A, B, A, B. Selector with A failing: A fails, B succeeds and the
			// selector ends, giving the same order. C is never reached in either case.
			Assert.Equal(new[] { "A", "B", "A", "B" }, log.GetRange(0, 4));
			Assert.DoesNotContain("C", log);
		}

		[Fact]
		public void AJobFilterRunsTheBranchOfTheAgentsJob()
		{
			// The branch is chosen by the agent's job name; the DEFAULT branch is taken once the
			// agent has quit its job.
			string root = "{\"jobFilter\":[{\"jobName\":\"farmer\",\"action\":\"A\"},{\"jobName\":\"DEFAULT\",\"action\":\"B\"}]}";
			Agent farmer = Behave(root);
			env.AddJob(new Job("farmer")).Apply(farmer);
			Run(0.2f);
			// A set, because the test checks which actions ran, not how many times they ran.
			Assert.Equal(new[] { "A" }, new HashSet<string>(log));

			log.Clear();
			farmer.job.Quit(farmer);
			Run(0.2f);
			Assert.Equal(new[] { "B" }, new HashSet<string>(log));
		}

		/// <summary>Records the agent that the tree holds under "target".</summary>
		class Greet : ActionBehaviourNode
		{
			public static List<uint> greeted = new List<uint>();
			public override void Start() { greeted.Add(AccessData<Agent>("target").id); }
			public override void Step() { }
			public override bool Complete() { return true; }
			public override ActionBehaviourNode Clone() { return new Greet(); }
		}

		[Fact]
		public void ASearchFindsTheTaggedAgentAndKeepsItForTheNextNodes()
		{
			Provider<ActionBehaviourNode>.instance.Register("Greet", new Greet());
			Agent hero = Body(new Vector3(5f, 0f, 0f));
			env.AddAgent(hero);
			// The var field declares target as a behaviour variable; the knowledge field maps
			// "wanted" to the tag "hero", which the search looks up.
			Behave("{\"sequence\":[{\"searchAgent\":\"wanted\",\"parameters\":[\"target\"]},{\"action\":\"Greet\"}]}", "{\"behaviour\":[\"target\"]}", "{\"wanted\":\"hero\"}");

			// Before the tag is set the search finds no agent, so the sequence never reaches
			// Greet.
			Run(0.2f);
			Assert.Empty(Greet.greeted);
			env.SetTag("hero", hero);
			Run(0.2f);

			Assert.Contains(hero.id, Greet.greeted);
		}

		[Fact]
		public void AnActionRegisteredAfterTheTreeIsReadRunsOnceRegistered()
		{
			// Late is not registered yet, so the sequence stalls on it and A does not run either.
			Behave("{\"sequence\":[{\"action\":\"Late\" },{\"action\":\"A\"}]}");
			Run(0.2f);
			Assert.Empty(log);

			Provider<ActionBehaviourNode>.instance.Register("Late", new Act(log, "Late", true));
			Run(0.2f);

			Assert.Equal(new[] { "Late", "A" }, log.GetRange(0, 2));
		}

		[Fact]
		public void AnAgentWithoutLocomotionLeavesItsTreeWhenRemoved()
		{
			Provider<ActionBehaviourNode>.instance.Register("A", new Act(log, "A", true));
			BehaviourParser.Parse("{\"behaviours\":[{\"name\":\"still\",\"root\":{\"action\":\"A\"}}]}");
			Agent statue = Body(Vector3.zero);
			statue.AddModule(new BehaviourModule(Provider<BehaviourTree>.instance.Get("still")));
			env.AddAgent(statue);
			Run(0.1f);

			env.RemoveAgent(statue);
			Run(0.1f);

			// All three runs of A come from the first 0.1 s: none follow the removal, and env is
			// left with no agents.
			Assert.Equal(new[] { "A", "A", "A" }, log);
			Assert.Empty(env.agents);
		}

		/// <summary>Counts its runs in a global variable and notes where its agent is on the blackboard.</summary>
		class Note : ActionBehaviourNode
		{
			public override void Start() { }
			public override void Step()
			{
				// notes is declared global, so the count lives in BehaviourTree.globalData and not
				// on the agent.
				UpdateData<int>("notes", AccessData<int>("notes") + 1);
				// seenAt is a blackboard variable, so the agent's position read through
				// ME.position lands in its BlackboardModule.
				UpdateData<Vector3>("seenAt", AccessData<Vector3>("ME.position"));
			}
			public override bool Complete() { return true; }
			public override ActionBehaviourNode Clone() { return new Note(); }
		}

		[Fact]
		public void VariablesGoToTheBlackboardOrTheGlobalDataAndTheAgentsPositionIsMirrored()
		{
			Provider<ActionBehaviourNode>.instance.Register("Note", new Note());
			Agent agent = Behave("{\"action\":\"Note\"}", "{\"blackboard\":[\"seenAt\"],\"global\":[\"notes\"]}");
			LocomotionModule locomotion = agent.GetModule<LocomotionModule>();
			locomotion.Restore();
			locomotion.MoveTo(new Vector3(0f, 0f, 10f));

			Run(1f);

			// Note runs once per environment step, and the roughly 30 steps in 1 s give the 25 to
			// 31 range.
			Assert.InRange(BehaviourTree.globalData.Get<int>("notes"), 25, 31);
			Vector3 seen = agent.GetModule<BlackboardModule>().data.Get<Vector3>("seenAt");
			Assert.True(seen.z > 0.2f);
			Assert.InRange(Vector3.Distance(seen, locomotion.Actor.position), 0f, 0.1f);
		}

		[Fact]
		public void AnAgentHeldByAnotherUnderItsNameStillMirrorsItsOwnPosition()
		{
			Provider<ActionBehaviourNode>.instance.Register("Note", new Note());
			// The hero has no job and so runs Note; the seeker's job sends it down the search
			// branch, which holds the hero under "target".
			string root = "{\"jobFilter\":[{\"jobName\":\"seeker\",\"searchAgent\":\"wanted\",\"parameters\":[\"target\"]},{\"jobName\":\"DEFAULT\",\"action\":\"Note\"}]}";
			Agent hero = Behave(root, "{\"behaviour\":[\"target\"],\"blackboard\":[\"seenAt\"]}", "{\"wanted\":\"hero\"}");
			env.SetTag("hero", hero);
			Agent seeker = Body(Vector3.one);
			seeker.AddModule(new BehaviourModule(Provider<BehaviourTree>.instance.Get("tree" + (_trees - 1))));
			env.AddAgent(seeker);
			env.AddJob(new Job("seeker")).Apply(seeker);
			LocomotionModule locomotion = hero.GetModule<LocomotionModule>();
			locomotion.Restore();
			locomotion.MoveTo(new Vector3(0f, 0f, 10f));

			Run(1f);

			Vector3 seen = hero.GetModule<BlackboardModule>().data.Get<Vector3>("seenAt");
			Assert.InRange(Vector3.Distance(seen, locomotion.Actor.position), 0f, 0.1f);
		}

		/// <summary>Records the mood that the tree's nodes read.</summary>
		class Mood : ActionBehaviourNode
		{
			public static List<string> read = new List<string>();
			public override void Start() { read.Add(AccessData<string>("mood")); }
			public override void Step() { }
			public override bool Complete() { return true; }
			public override ActionBehaviourNode Clone() { return new Mood(); }
		}

		[Fact]
		public void ANodeReadsTheTreesKnowledgeWhereAnotherNodeHoldsAFieldOfThatName()
		{
			Provider<ActionBehaviourNode>.instance.Register("Mood", new Mood());
			// The node knowledge calm belongs to A alone, so Mood still reads the tree's
			// knowledge, angry.
			Behave("{\"sequence\":[{\"action\":\"A\",\"nodeKnowledge\":{\"mood\":\"calm\"}},{\"action\":\"Mood\"}]}", "{}", "{\"mood\":\"angry\"}");

			Run(0.2f);

			Assert.Equal("angry", Mood.read[0]);
		}

		[Fact]
		public void ABlackboardListenerThatWritesAValueHearsOfItAtTheNextFlush()
		{
			BlackboardModule blackboard = new BlackboardModule();
			Agent agent = Body(Vector3.zero);
			agent.AddModule(blackboard);
			env.AddAgent(agent);
			List<string> heard = new List<string>();
			// The listener writes alive while it handles hp; that write is reported at a later
			// flush and not inside this call, so the order is hp, then alive.
			blackboard.changed.Bind(key => { heard.Add(key); if (key == "hp") blackboard.data.Set("alive", true); });

			blackboard.data.Set("hp", 5f);
			Run(0.2f);

			Assert.Equal(new[] { "hp", "alive" }, heard);
		}
	}
}
