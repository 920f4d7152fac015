/*
 * An action that finds an agent for the current agent and stores it in data under a knowledge key.
 * Start clears the per-agent result. Step first reuses an agent already stored under that key;
 * otherwise it looks one up in the environment by a tag read from data and writes it back under
 * the key. Complete succeeds only once an agent has been found.
 */
using System.Collections.Generic;

using Fentanor.Type;

namespace Fentanor.AI.Core.Msa.Module
{
    public class SearchAgentNode : ActionBehaviourNode
    {
        public enum SearchMode
        {
            FIRST,
            RANDOM,
            ALL
        }
        
        #region Members
        private Dictionary<uint, Agent> _agentToFind = new Dictionary<uint, Agent>();
        /// <summary>
        /// Data key whose string value is the tag to search for, not the tag itself.
        /// </summary>
        private string _tag = "";
        private string _varKey = "";
        #endregion

        public SearchAgentNode()
        {

        }

        public void ResearchByTag(string tag, string knowledgeKey)
        {
            _tag = tag;
            _varKey = knowledgeKey;
        }

        public void ResearchByStructure(string structureName, string knowledgeKey, SearchMode mode)
        {
            
        }

        public override void Start()
        {
            _agentToFind[currentAgent.id] = null;
        }


        public override void Step()
        {
            if (_agentToFind[currentAgent.id] == null)
            {
                if (DataExists<Agent>(_varKey))
                {
                    _agentToFind[currentAgent.id] = AccessData<Agent>(_varKey);
                    return;
                }
                
                // The result is written to the data only when an agent is found, so a failed
                // lookup is retried on the next Step.
                _agentToFind[currentAgent.id] = currentAgent.environment.GetAgentByTag(AccessData<string>(_tag));
                if (_agentToFind[currentAgent.id] != null)
                    UpdateData<Agent>(_varKey, _agentToFind[currentAgent.id]);
            }
        }

        public override bool Complete()
        {
            if (_agentToFind[currentAgent.id] == null)
                return false;
            return true;
        }

        public override void Terminate()
        {

        }

        public override ActionBehaviourNode Clone()
        {
            return null;
        }
    }
}
