using System.Collections.Generic;

using Json.Parser;

using Fentanor.Enum;

namespace Fentanor.AI.Core
{
    /// <summary>
    /// Base class for action nodes, must be inherit from our the node list.
    /// </summary>
    public abstract class ActionBehaviourNode : AbstractBehaviourNode
    {
        private List<string> _parameters = new List<string>();
        private HashSet<string> _parametersSet = new HashSet<string>();
        private JSON _arguments = null;

        public bool ParametersExist(int index)
        {
            return _parameters.Count > index;
        }

        public bool ParametersExist(string key)
        {
            return _parametersSet.Contains(key);
        }

        public string GetParametersKey(int index)
        {
            return _parameters[index];
        }

        public int GetNumParameters()
        {
            return _parameters.Count;
        }

        /// <summary>
        /// Parameter names are followed by argument field names, which are appended to the given
        /// list itself.
        /// </summary>
        internal void SetParameters(List<string> parameters, JSON arguments)
        {
            if (parameters != null)
            {
                _parameters = parameters;
                _parametersSet.Clear();
                for (int i = 0; i < _parameters.Count; ++i)
                    _parametersSet.Add(_parameters[i]);
            }

            if (arguments != null)
            {
                _arguments = arguments;

                foreach (string key in arguments.fields.Keys)
                {
                    _parameters.Add(key);
                    _parametersSet.Add(key);
                }
            }
        }

        public override void Initialize()
        {
            state = BehaviourState.INITIALIZE;
            if (_arguments != null)
                InitNodeData(_arguments);

            Start();
        }

        /// <summary>
        /// Returns FAILURE if Step or Complete failed; otherwise SUCCESS after Terminate, or
        /// IN_PROGRESS.
        /// </summary>
        public override BehaviourState Update()
        {
            Step();

            if (state != BehaviourState.FAILURE)
            {
                bool isCompleted = Complete();

                // Node can be in faillure in the step or complete function.
                if (state == BehaviourState.FAILURE)
                    return state;

                if (isCompleted)
                {
                    state = BehaviourState.SUCCESS;
                    Terminate();
                }
                else
                {
                    state = BehaviourState.IN_PROGRESS;
                }
            }

            return state;
        }

        /// <summary>
        /// Force status to failure.
        /// </summary>
        public void Fail()
        {
            state = BehaviourState.FAILURE;
        }

        #region Abstract Methods

        /// <summary>
        /// Called when the node is initialized.
        /// </summary>
        public abstract void Start();

        /// <summary>
        /// Return true when node has completed his task.
        /// </summary>
        public abstract bool Complete();

        /// <summary>
        /// Called each loop of the tree.
        /// </summary>
        public abstract void Step();

        /// <summary>
        /// Clone the class.
        /// </summary>
        public abstract ActionBehaviourNode Clone();

        /// <summary>
        /// An action is a leaf, so it is its own next node.
        /// </summary>
        public override AbstractBehaviourNode nextNode { get { return this; } }

        #endregion
    }
}
