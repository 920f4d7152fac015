/*
 * Runs a one-time PostInitialization hook once the sibling AgentController's agent exists. It runs
 * at once if the agent is already built, or through agentCreated otherwise. The component then
 * destroys itself, and it also destroys itself when no AgentController is present.
 */
using System;
using UnityEngine;
using Fentanor.AI.Core.Msa;

namespace Fentanor.AI.Controller
{
    public class PostAgentCreationController : MonoBehaviour
    {
        private AgentController _agentController    = null;
        /// <summary>
        /// This is set only when the handler was bound to agentCreated, so the wrapper unbinds just
        /// in that case.
        /// </summary>
        private bool            _signalBound        = false;

        public void Start()
        {
            _agentController                        = GetComponent<AgentController>();
            if (_agentController == null)
            {
                Terminate();
                return ;
            }
            if (_agentController.agent != null)
                PostInitializationWrap(_agentController.agent);
            else
            {
                _signalBound                        = true;
                _agentController.agentCreated.Bind(PostInitializationWrap);
            }
        }

        private void PostInitializationWrap(Agent agent)
        {
            if (_signalBound)
                _agentController.agentCreated.Unbind(PostInitializationWrap);
            PostInitialization(agent);
            Terminate();
        }

        /// <summary>
        /// Subclasses override this; it runs at most once per component instance.
        /// </summary>
        public virtual void PostInitialization(Agent agent) { }

        private void Terminate()
        {
            UnityEngine.Object.Destroy(this);
        }
    }
}
