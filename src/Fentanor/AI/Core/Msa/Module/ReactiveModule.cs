using UnityEngine;
using System;
using System.Collections.Generic;
using Fentanor.AI.Core.Msa.Module.Reactive;
using Fentanor.AI.Core.Msa.Entity;
using Fentanor.Type;
using Signal;
namespace Fentanor.AI.Core.Msa.Module {
	/// <summary>
	/// A reactive module is used to react faster, any ReactiveBehaviour is a subclass of AbstractReactiveBehaviour
	/// </summary>
	public class ReactiveModule : AbstractModule {
		/// <summary>
		/// All the behaviours attached to the ReactiveModule.
		/// </summary>
		private List<AbstractReactiveBehaviour> _behaviors = new List<AbstractReactiveBehaviour>();
		
		/// <summary>
		/// The update signal. Whenever this signal is dispatched, all behaviours react.
		/// </summary>
		private Signal<Agent> _updated = new Signal<Agent>();
		
		/// <summary>
		/// A signal to signal when a behaviour has been added.
		/// </summary>
		private Signal<AbstractReactiveBehaviour> _behaviourAdded = new Signal<AbstractReactiveBehaviour>();
		
		/// <summary>
		/// A signal to signal when a behaviour has been removed.
		/// </summary>
		private Signal<AbstractReactiveBehaviour> _behaviourRemoved = new Signal<AbstractReactiveBehaviour>();
		
		/// <summary>
		/// Determines whether the ReactiveModule is running.
		/// </summary>
		private bool _running = false;

		/// <summary>
		/// Gets the behaviours attached to this ReactiveModule.
		/// </summary>
		/// <value>The behaviours.</value>
		public List<AbstractReactiveBehaviour> behaviours{ get{ return _behaviors; } }
		/// <summary>
		/// Gets the behaviour added signal.
		/// </summary>
		/// <value>The behaviour added.</value>
		public Signal<AbstractReactiveBehaviour> behaviourAdded{ get{ return _behaviourAdded; } }
		/// <summary>
		/// Gets the behaviour removed signal.
		/// </summary>
		/// <value>The behaviour removed.</value>
		public Signal<AbstractReactiveBehaviour> behaviourRemoved{ get{ return _behaviourRemoved; } }
		
		/// <summary>
		/// Adds a behaviour.
		/// </summary>
		/// <returns>The behaviour.</returns>
		/// <param name="behavior">Behavior.</param>
		public ReactiveModule AddBehavior( AbstractReactiveBehaviour behavior ) {
			// Reference identity: the same instance cannot be added twice, but two instances of
			// one type can.
			int index = _behaviors.IndexOf( behavior );
			if ( index == -1 ) {
				// the behavior is not already added to the list of behaviors
				_behaviors.Add( behavior );
				// we bind the update method of the module to the behavior
				behavior.ExecutionSignal( _updated );
				// we signal the addition of a module
				_behaviourAdded.Execute( behavior );
				// if the reactive module already run, we just initialize the new behavior without initialize all behaviors
				if( _running )
					behavior.Initialize( _owner );
			} // if
			else
				throw new System.Exception( "A behavior can not be added twice." );
			return this;
		}// add
		
		/// <summary>
		/// Gets a behaviour by type
		/// </summary>
		/// <returns>The behaviour if it exists, otherwise null.</returns>
		/// <typeparam name="T">Type of the behaviour to find.</typeparam>
		public AbstractReactiveBehaviour GetBehaviour<T>() where T : AbstractReactiveBehaviour {
			for( int i = 0; i < _behaviors.Count; i++ ) {
				if( _behaviors[i] is T )
					return _behaviors[i];
			} // for
			return null;
		} // GetBehaviour
		
		/// <summary>
		/// Removes the behaviour associate to the specified index.
		/// </summary>
		/// <returns>The behaviour.</returns>
		/// <param name="index">Index to remove.</param>
		public ReactiveModule RemoveBehaviour( int index ) {
			if( index >= 0 && index < _behaviors.Count ){
				AbstractReactiveBehaviour b = _behaviors[index];
				// Unbinding happens before Destroy and removal so the behaviour cannot run during
				// its teardown.
				b.Dispose();
				// the module is removed, so the behaviours needs also to be informed
				b.Destroy( _owner );
				_behaviors.RemoveAt( index );
				_behaviourRemoved.Execute( b );
			}
			return this;
		} // Remove
		
		/// <summary>
		/// Removes the specified behaviour.
		/// </summary>
		/// <returns>The behaviour.</returns>
		/// <param name="behaviour">Behaviour.</param>
		public ReactiveModule RemoveBehaviour( AbstractReactiveBehaviour behaviour ) {
			// An unknown behaviour gives -1, which the range check turns into a no-op.
			int index = _behaviors.IndexOf( behaviour );
			return RemoveBehaviour( index );
		} // RemoveBehavior
	
		/// <summary>
		/// Initialize the specified environment.
		/// </summary>
		/// <param name="environment">Environment.</param>
		public override void Initialize( Environment environment ) {
			// The running flag is set before the loop so behaviours added during initialisation
			// are initialised immediately.
			environment.updated.Bind( Update );
			_running = true;
			foreach (AbstractReactiveBehaviour behavior in _behaviors.ToArray()) {
				behavior.Initialize( Owner );
			} // foreach
		} // Initialize
	
		/// <summary>
		/// Update the specified environment.
		/// </summary>
		/// <param name="environment">Environment.</param>
		public override void Update( Environment environment ) {
			// Every behaviour bound to _updated receives the owner.
			_updated.Execute( Owner );
		} // Update
	
		/// <summary>
		/// Pause this instance.
		/// </summary>
		public override void Pause () {
			// Unbinds through the owner's current environment, which must still be set.
			_owner.environment.updated.Unbind( Update );
		} // Pause
		
		/// <summary>
		/// Resume this instance.
		/// </summary>
		public override void Resume () {
			_owner.environment.updated.Bind( Update );
		} // Resume
		
		/// <summary>
		/// Reset this instance.
		/// </summary>
		public override void Reset () {
			// all signal from behavior to this, by this point we should have unbind before the module is removed ( normally done with the Destroy function )
			_updated.Dispose();
			
			// Destroy gets the owner before _owner is cleared below; the behaviours stay in the
			// list.
			foreach( AbstractReactiveBehaviour behaviour in _behaviors ) 
				behaviour.Destroy( _owner );
			// this module should not ne use anymore
			_owner = null;
		} // Reset
		
		/// <summary>
		/// Type this instance.
		/// </summary>
		/// <returns>The type.</returns>
		public override System.Type Type () {
			return typeof( ReactiveModule );
		} // Type
	} // ReactiveModule
} // Fentanor.AI.Core.Msa.Module
