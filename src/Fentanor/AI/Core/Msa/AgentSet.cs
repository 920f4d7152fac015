/*
 * Offers a filtered view over a list of agents with optional distances, and acts as its own
 * enumerator. _matchAgents holds indices into _agents that pass the Where filter, or every index
 * when there is none, and Count, the indexer and enumeration all read through it. TakeWhile is
 * checked only during enumeration, which ends at the first agent that fails it. Because
 * GetEnumerator returns this, nested or parallel loops over one set share a single position.
 */
using System.Collections;
using System.Collections.Generic;

using Fentanor.Type;

namespace Fentanor.AI.Core.Msa
{
	public class AgentSet : IEnumerable, IEnumerator
	{
		/// <summary>
		/// Indices into _agents, not agents, so filtering never reorders or copies the list.
		/// </summary>
		private List<int> _matchAgents = new List<int>();
		private List<Agent> _agents = new List<Agent>();
		private int _position = -1;
		/// <summary>
		/// -1 marks an agent whose distance is unknown.
		/// </summary>
		private Dictionary<Agent, float> _agentToDistance = new Dictionary<Agent, float>();
		private AgentSortFunction _agentWhereFct = null;
		private AgentSortFunction _agentTakeWhileFct = null;

		public AgentSet()
		{
			
		}

		public AgentSet(List<Agent> agents)
		{
			_agents = agents;
			Initialize();
		}

		/// <summary>
		/// Ids the environment cannot resolve are skipped; a repeated id adds the agent twice and
		/// keeps the last distance. The current Where filter is then reapplied.
		/// </summary>
		public void SetNearAgentList(IEnvironment environment, List<Tuple<uint, float>> nearAgents)
		{
			
			_agents.Clear();
			_agentToDistance.Clear();
			_matchAgents.Clear();
			_position = -1;

			for(int i=0;i<nearAgents.Count;i++)
			{
				Agent agent = environment.GetAgentById(nearAgents[i].v0);
				if(agent != null)
				{
					_agents.Add(agent);
					_agentToDistance[agent] = nearAgents[i].v1;
					_matchAgents.Add(_agents.Count - 1);
				}
			}

			FindMatchedAgents();
		}

		/// <summary>
		/// Same as the tuple overload; distances are paired by index, so the distance list needs at
		/// least as many entries as the id list.
		/// </summary>
		public void SetNearAgentList(IEnvironment environment, List<uint> nearAgentsId, List<float> nearAgentsDistance)
		{

			_agents.Clear();
			_agentToDistance.Clear();
			_matchAgents.Clear();
			_position = -1;

			for(int i=0;i<nearAgentsId.Count;i++)
			{
				Agent agent = environment.GetAgentById(nearAgentsId[i]);
				if(agent != null)
				{
					_agents.Add(agent);
					_agentToDistance[agent] = nearAgentsDistance[i];
					_matchAgents.Add(_agents.Count - 1);
				}
			}
			
			FindMatchedAgents();
		}

		private void Initialize()
		{
			// The matches are rebuilt for the new list; a distance not known yet is set to -1.
			_matchAgents.Clear();
			for(int i=0;i<_agents.Count;i++)
			{
				if(!_agentToDistance.ContainsKey(_agents[i])) _agentToDistance[_agents[i]] = -1;
				_matchAgents.Add(i);
			}

			FindMatchedAgents();
		}

		/// <summary>
		/// With no Where filter, _matchAgents is left as built, holding every index; null agents
		/// are skipped only when a filter runs.
		/// </summary>
		private void FindMatchedAgents()
		{
			if(_agentWhereFct != null)
			{

				_matchAgents.Clear();
				for(int i=0;i<_agents.Count;i++)
				{
					if(_agents[i] != null && _agentWhereFct(_agents[i])) _matchAgents.Add(i);
				}

			}
		}

		public List<Agent> agents
		{
			get{return _agents;}
			set
			{
				_agents = value;
				Initialize();
			}
		}

		public float GetCurrentDistance()
		{
			// Valid only while enumeration is positioned on an agent, i.e. after MoveNext returned
			// true.
			return _agentToDistance[_agents[_matchAgents[_position]]];
		}

		public float GetDistance(Agent agent)
		{
			if(_agentToDistance.ContainsKey(agent)) return _agentToDistance[agent];
			return -1;
		}

		public AgentSet Where(AgentSortFunction fct)
		{
			// Replaces any earlier filter and recomputes matches at once; the filter stays in
			// force for later SetNearAgentList calls and agent list changes.
			_agentWhereFct = fct; FindMatchedAgents();
			return this;
		}

		public int Count
		{
			get {return _matchAgents.Count;}
		}
		
		public AgentSet TakeWhile(AgentSortFunction fct)
		{
			// Only stored; MoveNext applies it.
			_agentTakeWhileFct = fct;
			return this;
		}
		
		public Agent this [int index]
		{
			get 
			{
				// Above Count this returns null; a negative index makes the list indexer throw.
				// TakeWhile is not applied here.
				if(index < Count) return _agents[_matchAgents[index]]; 
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return this;
		}

		/// <summary>
		/// Example: matches [0, 2, 3] with TakeWhile failing on agent 2 yields agent 0, then stops
		/// and resets.
		/// </summary>
		public bool MoveNext()
		{
			
			_position++;
			
			if(_position < _matchAgents.Count)
			{
				if(_agentTakeWhileFct == null) return true;
				if(_agentTakeWhileFct(_agents[_matchAgents[_position]])) return true;
			}

			// Resetting at the end lets the next foreach over the same set start from the
			// beginning.
			Reset();
			return false;
		}

		public void Reset()
		{
			_position = -1;
		}

		public object Current
		{
			get {return _agents[_matchAgents[_position]];}
		}

		public AgentSet Clone()
		{
			// The clone has its own copies of the agent list and distance map, and starts with no
			// filters, so it matches every agent.
			return new AgentSet(new List<Agent>(this._agents))
			{
				_agentToDistance = new Dictionary<Agent, float>(this._agentToDistance)
			};
		}

		/// <summary>
		/// The same predicate shape serves both Where and TakeWhile.
		/// </summary>
		public delegate bool AgentSortFunction(Agent agent);


	}
}
