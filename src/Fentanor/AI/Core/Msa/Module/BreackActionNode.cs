/*
 * An action node that fails when asked to complete and marks every ancestor as failed for the
 * current agent, ending that agent's walk through the tree. Its start, step and terminate hooks do
 * nothing.
 */
using UnityEngine;

using Fentanor.Enum;
using Fentanor.Type;

namespace Fentanor.AI.Core.Msa.Module
{
    public class BreackActionNode : ActionBehaviourNode
    {
        public BreackActionNode()
        {
        }

        public override void Start()
        {
        }

        public override void Step()
        {
        }


        public override bool Complete()
        {
            Fail();
            // The agent is set on each ancestor before its state is written, the same order the
            // tree walker uses.
            for(AbstractBehaviourNode node = parent; node != null; node = node.parent)
            {
                node.currentAgent = currentAgent;
                node.state = BehaviourState.FAILURE;
            }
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
