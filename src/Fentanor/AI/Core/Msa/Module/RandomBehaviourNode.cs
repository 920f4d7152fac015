/*
 * Sends each agent down one child picked at random when the node is initialized for that agent,
 * then mirrors that child's state. The pick is stored per agent id and reused by Update and
 * nextNode until the next Initialize.
 */
using System.Collections.Generic;
using UnityEngine;

using Fentanor.Enum;
using Fentanor.Type;
namespace Fentanor.AI.Core.Msa.Module
{
    public class RandomBehaviourNode : AbstractBehaviourNode
    {
        #region Members
        protected Dictionary<uint, int> _agentIdToRandomNodeIndex = new Dictionary<uint, int>();
        protected AbstractBehaviourNode _currentNode = null;
        #endregion

        public override void Initialize()
        {
            state = BehaviourState.INITIALIZE;
            if (children.Count == 0)
                state = BehaviourState.FAILURE;

            // Unity's integer Random.Range excludes the maximum, so with 3 children the index is
            // 0, 1 or 2. With no children the node has already been set to FAILURE.
            _agentIdToRandomNodeIndex[_currentAgent.id] = Random.Range(0, children.Count);
        }

        public override BehaviourState Update()
        {
            if (state == BehaviourState.FAILURE)
                return state; 

            if (state == BehaviourState.INITIALIZE)
                state = BehaviourState.IN_PROGRESS;
            else
            {
                AbstractBehaviourNode node = children[_agentIdToRandomNodeIndex[_currentAgent.id]];
                node.currentAgent = _currentAgent;
                state = node.state;
            }

            return state; 
        }

        public override AbstractBehaviourNode nextNode
        {
            get
            {
                return children[_agentIdToRandomNodeIndex[_currentAgent.id]];
            }
        }
    }
}
