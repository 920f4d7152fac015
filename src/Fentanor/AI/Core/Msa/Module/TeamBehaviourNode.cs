/*
 * Routes each agent to a child chosen by the name of the agent's team, falling back to the child
 * bound to JobBehaviourNode.DEFAULT. Initialize resolves the child and fails the node if neither
 * is bound. The first Update only switches to IN_PROGRESS so the walker moves into nextNode. Later
 * Updates copy the chosen child's state.
 */
using System.Collections.Generic;
using UnityEngine;

using Fentanor.Enum;
using Fentanor.Type;
namespace Fentanor.AI.Core.Msa.Module
{
    public class TeamBehaviourNode : AbstractBehaviourNode
    {
        #region Members
        protected Dictionary<string, int> _teamNameToChildId = new Dictionary<string, int>();
        /// <summary>
        /// Resolved child index per agent id, filled by Initialize and read by Update and nextNode.
        /// </summary>
        protected Dictionary<uint, int> _agentToChildId = new Dictionary<uint, int>();
        #endregion
        public override void Initialize()
        {
            state = BehaviourState.INITIALIZE;
            if (_currentAgent.team == null || !_teamNameToChildId.ContainsKey(_currentAgent.team.name))
            {
                if (_teamNameToChildId.ContainsKey(JobBehaviourNode.DEFAULT))
                    _agentToChildId[_currentAgent.id] = _teamNameToChildId[JobBehaviourNode.DEFAULT];
                else
                    state = BehaviourState.FAILURE;
            }
            else
                _agentToChildId[_currentAgent.id] = _teamNameToChildId[_currentAgent.team.name];
        }

        public void BindTeamToBehaviorIndex(string teamName, int childId)
        {
            // A later binding for the same team name replaces the earlier index; it is not checked
            // against children.
            _teamNameToChildId[teamName] = childId;
        }

        public override BehaviourState Update()
        {
            if (state == BehaviourState.FAILURE)
                return state;

            if (state == BehaviourState.INITIALIZE)
                state = BehaviourState.IN_PROGRESS;
            else
            {
                AbstractBehaviourNode node = children[_agentToChildId[_currentAgent.id]];
                node.currentAgent = _currentAgent;
                state = node.state;
            }

            return state;
        }

        public override AbstractBehaviourNode nextNode
        {
            get
            {
                return children[_agentToChildId[_currentAgent.id]];
            }
        }
    }
}
