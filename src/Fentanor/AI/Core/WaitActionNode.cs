using UnityEngine;

using System;
using System.Collections.Generic;
using Fentanor.AI.Core.Msa;
using Environment = Fentanor.AI.Core.Msa.Environment;

namespace Fentanor.AI.Core
{
    /// <summary>
    /// Wait for some time.
    /// </summary>
    public class WaitActionNode : ActionBehaviourNode
    {
        /// <summary>
        /// One timer per agent, because the node instance is shared between agents.
        /// </summary>
        private Dictionary<uint, Timer> _agentToTimer = new Dictionary<uint, Timer>();
        private float _time = 0f;

        public WaitActionNode(float timeToWait)
        {
            _time = timeToWait;
        }

        /// <summary>
        /// Initialize the wait.
        /// </summary>
        public override void Start()
        {
            // Start replaces any earlier timer for this agent, so a re-run waits the full time
            // again.
            _agentToTimer[currentAgent.id] = new Timer(_time, false, (Environment)currentAgent.environment);
            _agentToTimer[currentAgent.id].Start();
        }

        /// <summary>
        /// Nothing on step.
        /// </summary>
        public override void Step()
        { }

        /// <summary>
        /// Action as completed when timer is no longer running.
        /// </summary>
        public override bool Complete()
        {
            // Throws if Start has not run yet for the current agent.
            return !_agentToTimer[currentAgent.id].isRunning;
        }

        /// <summary>
        /// No updates available.
        /// </summary>
        public override void Terminate()
        { }

        /// <summary>
        /// Empty clone.
        /// </summary>
        public override ActionBehaviourNode Clone()
        {
            return null;
        }
    }
}
