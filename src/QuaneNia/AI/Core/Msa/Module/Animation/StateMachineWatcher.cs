using UnityEngine;
using Signal;

namespace QuaneNia.AI.Core.Msa.Module.Animation
{
    /// <summary>
    /// This behavior notifies any state change.
    /// </summary>
    public class StateMachineWatcher : StateMachineBehaviour {

        /// <summary>
        /// The signals are fields of the behaviour instance, so each animator state machine
        /// instance has its own listeners.
        /// </summary>
        private Signal<AnimatorStateInfo> _stateEnter = new Signal<AnimatorStateInfo>();
        private Signal<AnimatorStateInfo> _stateExit = new Signal<AnimatorStateInfo>();

        /// <summary>
        /// Gets the state enter signal.
        /// </summary>
        /// <value>The state enter.</value>
        public Signal<AnimatorStateInfo> stateEnter {
            get { return _stateEnter; }
        }

        /// <summary>
        /// Gets the state exit signal.
        /// </summary>
        /// <value>The state exit.</value>
        public Signal<AnimatorStateInfo> stateExit {
            get { return _stateExit; }
        }

        /// <summary>
        /// Notifies that a state has begun.
        /// </summary>
        /// <param name="animator">Animator.</param>
        /// <param name="stateInfo">State info.</param>
        /// <param name="layerIndex">Layer index.</param>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {   
            // Relays the state info only; the animator and layer index are not passed on.
            _stateEnter.Execute(stateInfo);
        }

        /// <summary>
        /// Notifies that a State has ended.
        /// </summary>
        /// <param name="animator">Animator.</param>
        /// <param name="stateInfo">State info.</param>
        /// <param name="layerIndex">Layer index.</param>
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {   
            _stateExit.Execute(stateInfo);
        }
    }
}
