using UnityEngine;
using System;
using System.Collections.Generic;
using Fentanor.AI.Core.Msa.Entity;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Type;
using Signal;
namespace Fentanor.AI.Core.Msa.Module.Reactive {
	/// <summary>
	/// Abstract reactive behaviour. This is the base class of the reactive behaviour used to determine an agent behaviour "low cost"
	/// </summary>
	public abstract class AbstractReactiveBehaviour {
		/// <summary>
		/// The actions used by the behaviour.
		/// </summary>
		private Dictionary<string, Action<Agent>> _nameToAction = new Dictionary<string, Action<Agent>>();
		/// <summary>
		/// The current action that is being executed.
		/// </summary>
		private string _currentAction = string.Empty;
		
		/// <summary>
		/// The signal used to determine when the behaviour should execute.
		/// </summary>
		private Signal<Agent> _updateSignal = null; // _updateSignal can be created like this to be init after, with the frequency we want to update the module (meaning: when we want to execute the behavior)
	
		/// <summary>
		/// Initialize the specified environment.
		/// </summary>
		/// <param name="environment">Environment.</param>
		public abstract void Initialize( Agent owner );
		
		/// <summary>
		/// Change the update signal.
		/// </summary>
		/// <param name="updateSignal">Update signal.</param>
		public void ExecutionSignal( Signal<Agent> updateSignal ) {
			// Swapping signals unbinds from the old one first, so a behaviour never runs on two
			// signals.
			if( _updateSignal != null )
				_updateSignal.Unbind( Update );
			_updateSignal = updateSignal;
			_updateSignal.Bind( Update );
		} // ExecutionSignal
		
		/// <summary>
		/// Stop the response of the behaviour. If a behaviour still waiting for a signal it would not receive ever the signal.
		/// </summary>
		public void WaitForSignal(){
			// Needs ExecutionSignal to have been called first, otherwise _updateSignal is null.
			if( _updateSignal.HasCallback( Update ) )
				_updateSignal.Unbind( Update );
		} // WaitForSignal
		
		/// <summary>
		/// A function that ends the waiting of a signal and make the agent able to use the module.
		/// </summary>
		public void SignalReceived(){
			// The HasCallback guard keeps a repeated SignalReceived from binding Update twice.
			if( !_updateSignal.HasCallback( Update ) )
				_updateSignal.Bind( Update );
		} // SignalReceived
		
		/// <summary>
		/// Reset the instance.
		/// </summary>
		public void Dispose() {
			if( _updateSignal.HasCallback( Update ) )
				_updateSignal.Unbind( Update );
		} // Reset
		
		/// <summary>
		/// A function invoked when the module is removed from the owner or when the owner is removed from the environment.
		/// </summary>
		/// <param name="owner">Owner.</param>
		public virtual void Destroy( Agent owner ){
		} // Reset
		
		/// <summary>
		/// Update the specified environment.
		/// </summary>
		/// <param name="environment">Environment.</param>
		public void Update( Agent owner ) {
			// Throws if no action was bound or if ActionTerminate named an unbound action.
			_nameToAction[_currentAction]( owner );
		} // Update
		
		/// <summary>
		/// Specify the next action to use.
		/// </summary>
		/// <param name="nextAction">Next action.</param>
		public void ActionTerminate( string nextAction ) {
			// Takes effect on the next signal; the name is not checked against the bound actions.
			_currentAction = nextAction;
		} // ActionTerminate
		
		/// <summary>
		/// Bind an action to a specific name.
		/// </summary>
		/// <param name="action">The action to execute.</param>
		/// <param name="name">The name of the action.</param>
		public void bindAction( Action<Agent> action, string name ){
			// Rebinding a name replaces its action without changing the current action.
			_nameToAction[name] = action;
			// The first name bound becomes the starting action.
			if( _currentAction == string.Empty ) // first incoming action will be the default one
				_currentAction = name;
		} // bindAction
	} // AbstractReactiveBehaviour
} // Fentanor.AI.Core.Msa.Module.Reactive
