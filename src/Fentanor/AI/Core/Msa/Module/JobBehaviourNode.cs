/*
 * Routes each agent to a child chosen by the name of the agent's job, falling back to the child
 * bound to DEFAULT. Initialize resolves the child index and fails the node if neither the job name
 * nor DEFAULT is bound. The first Update only moves to IN_PROGRESS so the tree walker descends
 * through nextNode. Later Updates copy the chosen child's state.
 */
using System.Collections.Generic;
using UnityEngine;

using Fentanor.Enum;
using Fentanor.Type;
namespace Fentanor.AI.Core.Msa.Module
{
    public class JobBehaviourNode : AbstractBehaviourNode
    {
        #region Members
        /// <summary>
        /// Name key that catches agents with no job or an unbound job name; TeamBehaviourNode
        /// reuses it.
        /// </summary>
        public static readonly string DEFAULT = "DEFAULT";
        protected Dictionary<string, int> _jobNameToChildId = new Dictionary<string, int>();
        protected Dictionary<uint, int> _agentToChildId = new Dictionary<uint, int>();
        #endregion

        public override void Initialize()
        {
            state = BehaviourState.INITIALIZE;
            if (_currentAgent.job == null || !_jobNameToChildId.ContainsKey(_currentAgent.job.name))
            {
                if (_jobNameToChildId.ContainsKey(DEFAULT))
                    _agentToChildId[_currentAgent.id] = _jobNameToChildId[DEFAULT];
                else
                    state = BehaviourState.FAILURE;
            }
            else
                _agentToChildId[_currentAgent.id] = _jobNameToChildId[_currentAgent.job.name];
        }

        public void BindJobToBehaviorIndex(string jobName, int childId)
        {
            // Rebinding a name overwrites its previous child index; the index is not checked
            // against children here.
            _jobNameToChildId[jobName] = childId;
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
