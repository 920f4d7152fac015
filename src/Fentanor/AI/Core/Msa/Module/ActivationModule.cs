/*
 * Decides, through the owner's environment proxy, whether the owning agent counts as active, and
 * pauses or resumes all of the agent's modules to match. An active character needs both a
 * locomotion and a body module, and it asks the proxy to recompute on every locomotion change. A
 * passive one needs only a body module and waits for COMPUTE_ACTIVATION messages. Modules that
 * arrive later through moduleAdded complete whichever setup was waiting. Pause and resume requests
 * are queued and applied together on the environment's update signal.
 */
using Fentanor.Type;
using Fentanor.Enum;
using Signal;
using Fentanor.AI.Core.Msa.Module.Movements;
using System.Collections.Generic;
using Fentanor.AI.Core.Msa.Object;

namespace Fentanor.AI.Core.Msa.Module {

	public class ActivationModule : AbstractModule{

		#region privateMembers

		private Activation _activation = null;
		private LocomotionModule _locomotion = null;
		private BodyModule _bodyModule       = null;
		private Signal<uint> _synchronized   = new Signal<uint>();
		private Signal<ActivationModule> _paused = new Signal<ActivationModule>();
		private Signal<ActivationModule> _resumed = new Signal<ActivationModule>();
		private List<IModule> _toPauseModule = new List<IModule>();
		private List<IModule> _toResumeModule = new List<IModule>();
		/// <summary>
		/// Set only on the passive path; UpdateModuleState and ComputeActivationHandler use it to
		/// defer the queued pause and resume calls.
		/// </summary>
		private Signal<Environment> _updateSignal = null;

		#endregion

		#region publicAccessors

		public bool active { get{ return _activation.active;} }
		public Signal<ActivationModule> paused  { get{ return _paused;} }
		public Signal<ActivationModule> resumed  { get{ return _resumed;} }

		#endregion
		
		#region publicMethods

		public ActivationModule(Activation activation) {
			_activation = activation;
		}

		public override void Initialize(Environment environment){
			_bodyModule = _owner.GetModule<BodyModule>();
			_locomotion = _owner.GetModule<LocomotionModule>();
			_owner.moduleAdded.Bind(ModuleAddedHandler);
			if(_activation.activeCharacter){
				if(_locomotion != null && _bodyModule != null)
					BindToActiveCallbacks();
			}
			else{
				//wait until the end of the current frame, to prevent feedback
				_updateSignal = environment.updated;
				if(_bodyModule != null)
					BindToPassiveCallbacks();
			}
		}

		/// <summary>
		/// Either module may be added after Initialize, so each arrival retries the binding that
		/// was still missing.
		/// </summary>
		private void ModuleAddedHandler(Tuple<Agent, IModule> t){
			if(t.v1 is LocomotionModule){
				_locomotion = (LocomotionModule)t.v1;
				if(_bodyModule != null && _activation.activeCharacter == true)
					BindToActiveCallbacks();
			}
			else if(t.v1 is BodyModule){
				_bodyModule = (BodyModule)t.v1;
				if(!_activation.activeCharacter)
					BindToPassiveCallbacks();
				else if(_locomotion != null && _activation.activeCharacter)
					BindToActiveCallbacks();
			}
			//if the agent is not active then pause all new added modules.
			if(!_activation.active)
				_toPauseModule.Add(t.v1);
		}

		private void BindToActiveCallbacks(){
			_owner.environment.Proxy.RegisterActivation(_owner.id, _activation);
			_owner.environment.Proxy.SetActiveAgent(_owner);
			_owner.environment.Proxy.TryUpdateAgent(_owner);
			_locomotion.changed.Bind(Update);
			// Runs one computation at once instead of waiting for the first locomotion change.
			Update((Environment)_owner.environment);
		}

		public override void Update(Environment environment) {
			_owner.environment.Proxy.ComputeActivation(_owner);
		}

		public void UpdateModuleState(Environment environment){
			int i = 0;
			if(_toPauseModule.Count > 0){
				for(i = 0; i < _toPauseModule.Count; i++)
					_toPauseModule[i].Pause();
				_toPauseModule.Clear();
			}
			if(_toResumeModule.Count > 0){
				for(i = 0; i < _toResumeModule.Count; i++)
					_toResumeModule[i].Resume();
				_toResumeModule.Clear();
			}
			// Unbinding itself makes the drain run once; ComputeActivationHandler binds it again
			// when new work is queued.
			_updateSignal.Unbind(UpdateModuleState);
		}

		private void BindToPassiveCallbacks(){
			_synchronized.Bind(ComputeActivationHandler);
			_owner.environment.Proxy.RegisterActivation(_owner.id, _activation);
			_owner.environment.Proxy.SetPassiveAgent(_owner);
			_owner.environment.Proxy.TryUpdateAgent(_owner);
			_owner.environment.Proxy.RegisterMessageCallback(_owner, MessageType.COMPUTE_ACTIVATION, _synchronized);
			// Zero feedback starts the agent as inactive, so every module is queued for pause
			// until the proxy reports otherwise.
			ComputeActivationHandler(0);
		}

		/// <summary>
		/// Zero means inactive, any other value active. Every module of the owner, including this
		/// one, is queued, or taken off the other queue if it still waits there; Pause and Resume
		/// are empty here.
		/// </summary>
		private void ComputeActivationHandler(uint feedback){
			if(feedback == 0)//inactive
			{
				//Stoping modules
				foreach(IModule module in _owner.modules){
					// Example: a module is queued to resume, and then inactive feedback arrives
					// before the drain. It is simply dropped from the resume queue, so neither
					// call reaches it.
					if(!_toResumeModule.Remove(module))
						_toPauseModule.Add(module);
				}
				// Listeners of paused run before active is cleared, so they still read the old
				// value.
				_paused.Execute(this);
				_activation.active = false;
			}
			else//active
			{
				//resuming modules
				foreach(IModule module in _owner.modules){
					if(!_toPauseModule.Remove(module))
						_toResumeModule.Add(module);
				}
				_resumed.Execute(this);
				_activation.active = true;
			}
			// The HasCallback check keeps UpdateModuleState from being bound twice before the next
			// drain.
			if((_toPauseModule.Count > 0 || _toResumeModule.Count > 0) &&
			   !_updateSignal.HasCallback(UpdateModuleState))
				_updateSignal.Bind(UpdateModuleState);
		}

		public override void Pause(){}

		public override void Resume(){}

		public override void Reset(){
			_synchronized.Dispose();
			_owner.moduleAdded.Unbind(ModuleAddedHandler);
		}

		public override System.Type Type() {
			return typeof(ActivationModule);
		}

		#endregion

	}

}
