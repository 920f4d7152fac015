/*
 * Keeps an agent's list of behaviour trees and ticks each of them for the owner on every
 * environment update. Trees are registered with the owner when the module is initialized or when
 * they are added later, and unregistered when removed; both events are announced through signals.
 * Pause and Resume unbind and rebind the Update handler on the environment's updated signal. Reset
 * removes every tree, unbinds and disposes both signals.
 */
using System.Collections.Generic;
using Fentanor.Type;
using Signal;
using Fentanor.Binding;

namespace Fentanor.AI.Core.Msa.Module
{
    public class BehaviourModule : AbstractModule
    {
        #region Members
        private List<BehaviourTree> _behaviourTrees = null;
        private Signal<Environment> _updateSignal = null;
        private Signal<BehaviourTree> _behaviourTreeAdded = new Signal<BehaviourTree>();
        private Signal<BehaviourTree> _behaviourTreeRemoved = new Signal<BehaviourTree>();
        #endregion

        #region Properties
        public Signal<BehaviourTree> behaviourAdded
        {
            get
            {
                return _behaviourTreeAdded;
            }
        }

        public Signal<BehaviourTree> behaviourRemoved
        {
            get
            {
                return _behaviourTreeRemoved;
            }
        }
        #endregion

        public BehaviourModule(params BehaviourTree[] trees)
        {
            // The params array is copied into a new list; null entries are kept, and Initialize
            // skips them when registering.
            _behaviourTrees = new List<BehaviourTree>(trees);
        }

        public override void Initialize(Environment environment)
        {
            // Pause, Resume and Reset use this cached signal, so Initialize has to run before any
            // of them.
            _updateSignal = environment.updated;
            foreach(BehaviourTree behaviour in _behaviourTrees)
            {
                if(behaviour != null)
                    behaviour.RegisterAgent(_owner);
            }
            
            _updateSignal.Bind(Update);
        }

        public void AddBehaviourTree(BehaviourTree behaviourTree)
        {
            if(behaviourTree == null)
                return;

            _behaviourTrees.Add(behaviourTree);
            behaviourTree.RegisterAgent(_owner);
            // Listeners hear of the tree only after it has been registered with the owner.
            _behaviourTreeAdded.Execute(behaviourTree);
        }

        public bool RemoveBehaviourTree(BehaviourTree behaviourTree)
        {
            int index = _behaviourTrees.IndexOf(behaviourTree);
            if (index != -1)
            {
                // The tree drops the owner's per-agent state before it leaves the list, and only
                // then is the removal announced.
                behaviourTree.RemoveAgent(Owner);
                _behaviourTrees.Remove(behaviourTree);
                _behaviourTreeRemoved.Execute(behaviourTree);
                return true;
            }

            return false;
        }

        public override void Update(Environment environment)
        {
            // The loop reads Count on every pass, so a tree added during the tick is also updated
            // in the same pass.
            for(int i = 0; i < _behaviourTrees.Count; ++i)
                _behaviourTrees[i].Update(_owner);
        }

        public override void Pause()
        {
            _updateSignal.Unbind(Update);
        }

        public override void Resume()
        {
            _updateSignal.Bind(Update);
        }

        public override void Reset()
        {
            // Always removes index 0; each RemoveBehaviourTree call shrinks the list by one, so
            // the loop ends.
            while(_behaviourTrees.Count>0)
                RemoveBehaviourTree(_behaviourTrees[0]);

            // The HasCallback check lets Reset work whether or not the module is currently paused.
            if(_updateSignal.HasCallback(Update))
                _updateSignal.Unbind(Update);

            _behaviourTreeRemoved.Dispose();
            _behaviourTreeAdded.Dispose();
        }

        public override System.Type Type()
        {
            return typeof(BehaviourModule);
        }
    }
}
