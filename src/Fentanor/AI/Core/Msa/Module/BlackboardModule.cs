/*
 * Wraps a DataContainer and batches its change and removal notices, re-emitting each modified key
 * through the changed signal on the next environment update. Handlers on the container mark keys
 * dirty and bind Update to the environment's updated signal at most once. Update then unbinds
 * itself and flushes the dirty keys. Changes made before Initialize are remembered and scheduled
 * once the environment is known. Reset unhooks the container, flushes pending keys, disposes the
 * signal and clears the data.
 */
using Fentanor.Binding;
using Fentanor.Collections;
using Fentanor.Type;
using Signal;
using System.Collections.Generic;

namespace Fentanor.AI.Core.Msa.Module
{
    public class BlackboardModule : AbstractModule
    {
        #region Members
        private DataContainer _data = new DataContainer();
        private Signal<string> _changed = new Signal<string>();
        /// <summary>
        /// Used as a set of dirty keys, so repeated writes to one key before a flush produce a
        /// single notice.
        /// </summary>
        private Dictionary<string, bool> _dataModified = new Dictionary<string, bool>();
        /// <summary>
        /// True while Update is bound, so the handlers bind it only once per frame.
        /// </summary>
        private bool _bound = false;
        private Environment _env = null;
        /// <summary>
        /// Set when a change arrives before Initialize has provided _env.
        /// </summary>
        private bool _changedBeforeInit = false;
        #endregion

        #region Properties
        public DataContainer data
        {
            get
            {
                return _data;
            }
        }

        public Signal<string> changed
        {
            get
            {
                return _changed;
            }
        }
        #endregion

        public BlackboardModule()
        {
            _data.dataChanged.Bind(DataChangedHandler);
            _data.dataRemoved.Bind(DataRemovedHandler);
        }
        
        public BlackboardModule(DataContainer dataContainer)
        {
            // The given container replaces the default one, and its signals are hooked here
            // instead.
            _data = dataContainer;
            _data.dataChanged.Bind(DataChangedHandler);
            _data.dataRemoved.Bind(DataRemovedHandler);
        }

        public override void Initialize(Environment environment)
        {
            _env = environment;
            if(_changedBeforeInit) BindNextFrame();
        }

        private void DataChangedHandler(string key)
        {
            _dataModified[key] = true;
            BindNextFrame();
        }

        private void DataRemovedHandler(string key)
        {
            _dataModified[key] = true;
            BindNextFrame();
        }

        private void BindNextFrame()
        {
            if (!_bound)
            {
                if (_env != null)
                {
                    _env.updated.Bind(Update);
                    _bound = true;
                }
                else _changedBeforeInit = true;
            }
        }
        
        public override void Update(Environment environment)
        {
            // Unbinding first lets a change raised by a listener during the flush bind Update
            // again for the next frame.
            _bound = false;
            _env.updated.Unbind(Update);
            // The keys are taken and cleared before notifying, so a listener that writes to the
            // blackboard queues its change for the next flush.
            List<string> keys = new List<string>(_dataModified.Keys);
            _dataModified.Clear();
            foreach (string key in keys)
            {
                _changed.Execute(key);
            }
        }

        public override void Pause()
        {
        }

        public override void Resume()
        {
        }

        public override void Reset()
        {
            _data.dataChanged.Unbind(DataChangedHandler);
            _data.dataRemoved.Unbind(DataRemovedHandler);
            // Pending keys are flushed before the signal is disposed, so listeners still hear
            // about changes that were not yet sent.
            foreach (string key in _dataModified.Keys)
                _changed.Execute(key);
            _changed.Dispose();
            _owner = null;
            _data.Clear();
        }

        public override System.Type Type()
        {
            return typeof(BlackboardModule);
        }
    }
}
