/*
 * A placeholder action that stands in for an action not yet available from the action provider. It
 * listens for additions to the provider. When an entry with its key arrives, it stops listening,
 * clones that action, passes it the stored parameters and arguments, and swaps itself for the
 * clone in its parent. Until then, every start, step and completion fails.
 */
using System.Collections.Generic;
using Fentanor.Collections;

using Fentanor.Enum;
using Fentanor.Type;

namespace Fentanor.AI.Core.Msa.Module
{
    public class WaitDataActionNode : ActionBehaviourNode
    {
        #region Members
        private string _waitingActionKey = string.Empty;
        private List<string> _parameters = null;
        private Json.Parser.JSON _arguments = null;
        #endregion

        public WaitDataActionNode(string key, List<string> parameters, Json.Parser.JSON arguments)
        {
            _waitingActionKey = key;
            _parameters = parameters;
            _arguments = arguments;
            
            Provider<ActionBehaviourNode>.instance.eltAdded.Bind(EltAddedHandler);
        }

        private void EltAddedHandler(string key)
        {
            if (string.Compare(key, _waitingActionKey) == 0)
            {
                Provider<ActionBehaviourNode>.instance.eltAdded.Unbind(EltAddedHandler);
                _waitingActionKey = string.Empty;
                
                //Instantiate the action
                ActionBehaviourNode action = Provider<ActionBehaviourNode>.instance.Get(key).Clone();
                action.SetParameters(_parameters, _arguments);
                // Needs a parent, so the swap only works once this node sits inside a tree.
                parent.ReplaceChild(this, action);
            }
        }

        public override void Initialize()
        {
        }

        public override void Start()
        {
            Fail();
        }

        public override void Step()
        {
            Fail();
        }

        public override bool Complete()
        {
            Fail();
            return true;
        }

        public override void Terminate()
        {
        }

        public override ActionBehaviourNode Clone()
        {
            // The clone subscribes to the provider on its own through the constructor.
            return new WaitDataActionNode(_waitingActionKey, _parameters, _arguments);
        }
    }
}
