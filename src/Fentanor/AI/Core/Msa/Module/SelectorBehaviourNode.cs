/*
 * Tries children in order for each agent, succeeding as soon as one succeeds and failing once
 * every child has been tried. The per-agent index starts at 0 on Initialize, and the first Update
 * only checks that index. Each later Update reads the state of the child just run, stopping on
 * SUCCESS or otherwise advancing to the next child. nextNode returns the child at the current
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

using Fentanor.Enum;
using Fentanor.Type;
namespace Fentanor.AI.Core.Msa.Module
{
    public class SelectorBehaviourNode : AbstractBehaviourNode
    {
        #region Members
        protected Dictionary<uint, int> _agentIdToBehaviourNodeIndex = new Dictionary<uint, int>();
        protected AbstractBehaviourNode _currentNode = null;
        #endregion

        public override void Initialize()
        {
            state = BehaviourState.INITIALIZE;

            _agentIdToBehaviourNodeIndex[_currentAgent.id] = 0;
        }

        public override BehaviourState Update()
        {
            if (state == BehaviourState.FAILURE)
                return state; 

            if (state != BehaviourState.INITIALIZE)
            {
                AbstractBehaviourNode node = children[_agentIdToBehaviourNodeIndex[_currentAgent.id]];
                node.currentAgent = _currentAgent;
                if (node.state == BehaviourState.SUCCESS)
                {
                    state = BehaviourState.SUCCESS;
                    return state;
                }
                
                _agentIdToBehaviourNodeIndex[_currentAgent.id]++;
            }

            // With 2 children: if index 0 fails, the index becomes 1 and the node stays
            // IN_PROGRESS; if that child fails too, the index reaches 2 and the node fails. An
            // empty selector fails on its first Update.
            if (_agentIdToBehaviourNodeIndex[currentAgent.id] >= children.Count)
                state = BehaviourState.FAILURE;
            else
                state = BehaviourState.IN_PROGRESS;

            return state;
        }

        public override AbstractBehaviourNode nextNode
        {
            get
            {
                return children[_agentIdToBehaviourNodeIndex[_currentAgent.id]];
            }
        }
    }
}
