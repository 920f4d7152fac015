/*
 * Picks, per agent, the child branch whose registered scoring delegate returns the highest score,
 * then mirrors that child's state. On the first Update for an agent, the node runs every delegate
 * against the current agent and remembers the winning branch id. Later Updates copy the chosen
 * child's state, and nextNode hands the tree walker that same child. Branch ids are used directly
 * as indexes into children.
 */
using System.Collections.Generic;

using Fentanor.Enum;
using Fentanor.Type;

namespace Fentanor.AI.Core.Msa.Module
{
    public class ActionCandidateBehaviourNode : AbstractBehaviourNode
    {
        #region Members
        /// <summary>
        /// Scoring function per branch id; the key doubles as the index into children.
        /// </summary>
        private Dictionary<int, System.Func<Agent, float>> _candidateDelegate = new Dictionary<int, System.Func<Agent, float>>();
        /// <summary>
        /// Winning branch per agent id, so one node instance can serve many agents at once.
        /// </summary>
        private Dictionary<uint, int> _agentIdToCandidate = new Dictionary<uint, int>();
        #endregion

        public override void Initialize()
        {
            state = BehaviourState.INITIALIZE;
        }

        public void RegisterCandidateDelegate(int branchId, System.Func<Agent, float> candidateDelegate)
        {
            _candidateDelegate[branchId] = candidateDelegate;
        }

        public override BehaviourState Update()
        {
            if (state == BehaviourState.FAILURE)
                return state; 

            if (state == BehaviourState.INITIALIZE)//recherche de la valeur max
            {
                int key = -1;
                // Starting at 0 means only a strictly positive score can win. With scores 0.2 for
                // branch 1 and 0.7 for branch 3, branch 3 is kept; all-zero or negative scores
                // leave key at -1. On a tie, the first key enumerated is kept.
                float maxScore = 0;
                foreach(int k in _candidateDelegate.Keys)
	            {
                    var score = _candidateDelegate[k](_currentAgent);
                    if(score > maxScore)
                    {
                        maxScore = score;
                        key = k;
                    }
	            }

                if (key == -1) //pas de candidat
                    state = BehaviourState.FAILURE;
                else
                {
                    _agentIdToCandidate[_currentAgent.id] = key;
                    state = BehaviourState.IN_PROGRESS;
                }

            }
            else
            {
                AbstractBehaviourNode node = children[_agentIdToCandidate[_currentAgent.id]];
                node.currentAgent = _currentAgent;
                state = node.state;
            }

            return state;
        }

        public override AbstractBehaviourNode nextNode
        {
            get
            {
                return children[_agentIdToCandidate[_currentAgent.id]];
            }
        }
    }
}
