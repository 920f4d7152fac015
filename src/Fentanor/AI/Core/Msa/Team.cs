/*
 * Groups agents under a name and keeps each agent's team field in step with its membership. Add
 * pulls an agent out of its previous team before joining this one. Add and Remove fire agentAdded
 * and agentRemoved. Dispose empties the team through Remove, so every departure is signalled
 * before the signals themselves are disposed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fentanor.Collections;

namespace Fentanor.AI.Core.Msa
{
  [Serializable]
  public class Team
  {
    [SerializeField]
    private string _name = String.Empty;
    private List<Agent> _agents = new List<Agent>();

    public Signal.Signal<Agent> agentAdded { get{ return _agentAdded; } }
    public Signal.Signal<Agent> agentRemoved { get{ return _agentRemoved; } }
    public string name { get{ return _name; } }
    public List<Agent> Agents { get{ return _agents; } }

    private Signal.Signal<Agent> _agentAdded = new Signal.Signal<Agent>();
    private Signal.Signal<Agent> _agentRemoved = new Signal.Signal<Agent>();

    public Team(string name)
    {
      _name = name;
    }

    /// <summary>
    /// Get a list of agent which are in the same team as the specified agent
    /// </summary>
    /// <returns>The team mate.</returns>
    /// <param name="agent">Agent.</param>
    public List<Agent> TeamMate(Agent agent)
    {
      List<Agent> mates = new List<Agent>();
      foreach(Agent guy in _agents)
      {
        if(guy != agent)
          mates.Add(guy);
      }

      return mates;
    }

    public void Add(Agent agent)
    {
      // Leaving the old team fires that team's agentRemoved; an agent already in this team is
      // removed and appended again at the end.
      if(agent.team != null)
        agent.team.Remove(agent);

      _agents.Add(agent);
      agent.team = this;
      _agentAdded.Execute(agent);
    }

    public void Remove(Agent agent)
    {
      int idx = _agents.IndexOf(agent);
      if(idx != -1)
      {
        _agents.RemoveAt(idx);
        // agentRemoved fires while agent.team still points to this team.
        _agentRemoved.Execute(agent);
        agent.team = null;
      }
      else
        throw new Exception("The team "+name+" does not employ this agent.");
    }

    public void Dispose()
    {
      // Walking backwards keeps RemoveAt from shifting members not yet visited.
      for(int i = _agents.Count-1; i >= 0; i--)
        Remove(_agents[i]);

      _agentRemoved.Dispose();
      _agentAdded.Dispose();

      _agents.Clear();
    }
  }
}
