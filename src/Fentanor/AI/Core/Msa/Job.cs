/*
 * Keeps the roster of agents employed by one named job, plus an optional chief, and raises a
 * signal when an agent joins or leaves or the chief is set. Apply and Quit keep both sides in
 * step: the job's list and the agent's job field change together. An agent is moved out of any
 * earlier job before it joins. Dispose releases every agent, then disposes the signals.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Signal;

namespace Fentanor.AI.Core.Msa
{
	[System.Serializable]
	public class Job
	{
		#region privateMembers

		[SerializeField]
		private string _name = String.Empty;
		private List<Agent> _agents = new List<Agent>();
		private Agent _chief = null;

		private Signal<Job> _chiefChanged = new Signal<Job>();
		private Signal<Agent> _agentAdded = new Signal<Agent>();
		private Signal<Agent> _agentRemoved = new Signal<Agent>();
		#endregion

		#region publicAccessors

		public Signal<Agent> agentAdded { get { return _agentAdded; } }

		public Signal<Agent> agentRemoved { get { return _agentRemoved; } }

		public string name { get { return _name; } }
		
		public Signal<Job> ChiefChanged { get { return _chiefChanged; } }
		
		#endregion
		#region publicAccessors
		
		public List<Agent> Agents { get { return _agents; } }
		
		public Agent Chief
		{
			get
			{
				return _chief;
			}
			set
			{
				// Every assignment raises ChiefChanged, even when the same agent is set again.
				_chief = value;
				_chiefChanged.Execute(this);
			}
		}
		
		#endregion
		
		#region

		public Job(String name) {
			_name = name;
			_agents = new List<Agent>();
		}

		public List<Agent> Coworkers(Agent agent)
		{
			List<Agent> coworkers = new List<Agent>();
			foreach(Agent a in _agents)
			{
				if(a != agent)
					coworkers.Add(a);
			}
			return coworkers;
		}
		
		public void Apply(Agent agent)
		{
			// This also covers re-applying to this same job: the agent is removed and then
			// appended again, so agentRemoved fires before agentAdded.
			if(agent.job != null)
				agent.job.Quit(agent);
			_agents.Add(agent);
			agent.job = this;
			_agentAdded.Execute(agent);
		}
		
		public void Quit(Agent agent)
		{
			int index = _agents.IndexOf(agent);
			if(index != -1)
			{
				_agents.RemoveAt(index);
				agent.job = null;
				_agentRemoved.Execute(agent);
			}
			else
				throw new System.Exception("The job " + name + " does not employ this agent.");
		}

		public void Dispose()
		{
			// Walks backwards because Quit removes entries from _agents, which would skip items in
			// a forward loop.
			for(int i = _agents.Count-1;i>=0;--i)
				Quit(_agents[i]);
			_agents.Clear();
			_chief = null;
			 _chiefChanged.Dispose();
			_agentAdded.Dispose();
			_agentRemoved.Dispose();
		}

		#endregion
	}
}
