/*
 * Runs children in order for each agent and fails as soon as one fails, reusing the selector's
 * per-agent index and its Initialize. It succeeds once the index passes the last child, so an
 * empty sequence succeeds on its first Update.
 */
using UnityEngine;


namespace Fentanor.AI.Core.Msa.Module
{
    public class SequenceBehaviourNode : SelectorBehaviourNode
    {
        public override Enum.BehaviourState Update()
        {
            if (state == Enum.BehaviourState.FAILURE)
                return state; 

            if (state != Enum.BehaviourState.INITIALIZE)
            {
                AbstractBehaviourNode node = children[_agentIdToBehaviourNodeIndex[currentAgent.id]];
                node.currentAgent = currentAgent;
                if (node.state == Enum.BehaviourState.FAILURE)
                {
                    state = Enum.BehaviourState.FAILURE;
                    return state;
                }

                _agentIdToBehaviourNodeIndex[currentAgent.id]++;
            }

            if (_agentIdToBehaviourNodeIndex[currentAgent.id] >= children.Count)
                state = Enum.BehaviourState.SUCCESS;
            else
                state = Enum.BehaviourState.IN_PROGRESS;

            return state; 
        }
    }
}
