using System;
using System.Collections.Generic;
using UnityEngine;
using Fentanor.Type;
using Fentanor.AI.Core.Msa.Entity;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.AI.Core.Msa.Proxy;
using Fentanor.Tween;
using Fentanor.Utils;
namespace Fentanor.AI.Core.Msa.Module {
	/// <summary>
	/// A module that implement pheromone.
	/// </summary>
	public class PheromoneModule : AbstractModule{
		/// <summary>
		/// Gets the pheromone associated to this PheromoneModule.
		/// </summary>
		/// <value>The pheromone.</value>
		public Pheromone pheromone{ get{ return _pheromone; } }
		
		/// <summary>
		/// Gets the position of this PheromoneModule.
		/// </summary>
		/// <value>The position.</value>
		public Vector3 position{ get{ return _bodyModule.Origin; } }
		
		/// <summary>
		/// Create a pheromone to the specified environment.
		/// </summary>
		/// <param name="environment">The environment the pheromone will be active.</param>
		/// <param name="force">The force of the pheromone.</param>
		/// <param name="size">The size of the pheromone.</param>
		/// <param name="inflation">The inflation speed of the pheromone.</param>
		/// <param name="lifeTime">The lifetime of the pheromone.</param>
		/// <param name="position">The initial position of the pheromone.</param>
		/// <param name="name">The pheromone's name.</param>
		public static void drop( IEnvironment environment, float force, float size, float inflation, float lifeTime, Vector3 position, string name, float restoreDelta ){
			// Each pheromone name gets its own job, created the first time that name is dropped.
			if( !environment.HasJob( name ) )
				environment.AddJob( new Job(name) );
			
			List<Agent> pheromones = environment.GetJobByName( name ).Agents;
			// A drop within restoreDelta of an existing same-name pheromone refreshes it instead
			// of adding a new agent; the first match found wins.
			foreach( Agent agent in pheromones ){
				BodyModule agentBodyModule = agent.GetModule<BodyModule>();
				if( Vector3.Distance( agentBodyModule.Origin, position ) < restoreDelta ){
					agent.GetModule<PheromoneModule>().Restore();
					return;
				} // if
			} // foreach
			
			// A new pheromone is a standalone agent with a body, starting with a radius of 1, that
			// grows in Update.
			Agent pheromoneAgent = new Agent();
			Body body = new Body();
			Pheromone phero = new Pheromone();
			phero.startSize = size;
			phero.inflation = inflation;
			phero.force = force;
			phero.lifeTime = lifeTime;
			body.boundingSphereRadius = 1;
			phero.name = name;
			// Lifetime is measured from this timestamp, and Restore moves it forward.
			phero.startTime = Time.time; // we get the current time

			// The job is applied before the modules are added and before the agent enters the
			// environment.
			environment.GetJobByName( name ).Apply( pheromoneAgent );
			pheromoneAgent.AddModule<BodyModule>( new BodyModule( position, Quaternion.identity, body ) );
			pheromoneAgent.AddModule<PheromoneModule>( new PheromoneModule ( phero ) );
			
			environment.AddAgent( pheromoneAgent );
		}// drop
		
		/// <summary>
		/// The pheromone attach to this module.
		/// </summary>
		private Pheromone _pheromone = null;
		/// <summary>
		/// The body module attached to the pheromone module.
		/// </summary>
		private BodyModule _bodyModule = null;
		/// <summary>
		/// Gets the environment where the module live.
		/// </summary>
		private Environment _env = null;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Fentanor.AI.Core.Msa.Module.PheromoneModule"/> class.
		/// </summary>
		/// <param name="pheromone">The pheromone to use.</param>
		public PheromoneModule( Pheromone pheromone ){
			_pheromone = pheromone;
		} // ctor PheromoneModule
		
		/// <summary>
		/// Initialize the specified environment.
		/// </summary>
		/// <param name="environment">Environment.</param>
		public override void Initialize (Environment environment) {
			// The body may arrive after this module, so binding waits for the BodyModule to be
			// added.
			_bodyModule = _owner.GetModule<BodyModule>();
			_env = environment;
			if( _bodyModule == null )
				_owner.moduleAdded.Bind( OwnerModuleAddedHandler );
			else
				bindEnvironment();
		} // Initialize
		
		/// <summary>
		/// Handle the addition of modules to the owner.
		/// </summary>
		/// <param name="agentModule">Module and owner added.</param>
		private void OwnerModuleAddedHandler( Fentanor.Type.Tuple<Agent, IModule> agentModule ){
			if( agentModule.v1 is BodyModule ){
				_bodyModule = ( BodyModule ) agentModule.v1;
				// Unbinds after the first body so later module additions are ignored.
				_owner.moduleAdded.Unbind( OwnerModuleAddedHandler );
				bindEnvironment();
			} // if
		} // OwnerModuleAddedHandler
		
		/// <summary>
		/// Bind the module to the environment
		/// </summary>
		private void bindEnvironment() {
			// Registers with the proxy and pushes the position once, so the pheromone is locatable
			// before its first update.
			_env.Proxy.RegisterBody( _owner, _bodyModule.Body );
			_env.Proxy.TryUpdateAgent( _owner, _bodyModule.Origin, Quaternion.identity );
			_env.updated.Bind( Update );
		} // bindEnvironment
		
		/// <summary>
		/// Restore the pheromone life time.
		/// </summary>
		public void Restore() {
			_pheromone.startTime = Time.time;
		} // Restore
		
		/// <summary>
		/// Stop the pheromone activity.
		/// </summary>
		public void Stop(){
			// check if already stopped
			// here we need to check if the owner has binding callback in order to know if this agent has been already stopped
			if( _owner != null && _owner.environment != null ){
				_pheromone.currentForce = 0f;
				_owner.environment.RemoveAgent( _owner );
			}
			// _env is used directly here, so Stop after Reset would still work with the
			// environment but not with the pheromone.
			if( _env.updated.HasCallback( Update ) )
				_env.updated.Unbind( Update );
		} // Stop
		
		/// <summary>
		/// Update the module.
		/// </summary>
		/// <param name="Environment">Environment.</param>
		public override void Update (Environment Environment) {
			// Expires once more than lifeTime seconds pass since startTime; a null pheromone, as
			// after Reset, also stops it.
			if( _pheromone == null || Time.time - _pheromone.startTime > _pheromone.lifeTime ){
				Stop();
			} // if
			else {
				// Size grows geometrically with a 1 added each tick, capped at startSize plus
				// inflation; starting at 0 it goes 1, 2.01, 3.03...
				pheromone.size = Mathf.Min( 1f + pheromone.size * 1.01f, _pheromone.startSize + _pheromone.inflation );
				// Force falls linearly from 1 and reaches 0 after force seconds; for example,
				// force 10 and 5 seconds elapsed give 0.5. It turns negative if lifeTime exceeds
				// force.
				pheromone.currentForce = 1f - ( Time.time - _pheromone.startTime ) / _pheromone.force;
				// The sphere radius follows the size so proximity queries see the growing scent.
				_bodyModule.Body.SetBoundingSphereRadius( pheromone.size );
				
				_env.Proxy.TryUpdateAgent( _owner, _bodyModule.Origin, Quaternion.identity );
			} // else
		} // Update
		
		/// <summary>
		/// Pause this pheromone instance.
		/// </summary>
		public override void Pause ()	{
			// Checked before unbinding so pausing twice is harmless.
			if( _env.updated.HasCallback( Update ) )
				_env.updated.Unbind( Update );
		} // Pause
		
		/// <summary>
		/// Resume this pheromone instance.
		/// </summary>
		public override void Resume () {
			// Binds without checking, so resuming twice would bind Update twice if the Signal
			// allows duplicates.
			_env.updated.Bind( Update );
		} // Resume
		
		/// <summary>
		/// Reset this instance.
		/// </summary>
		public override void Reset (){
			// After Reset, Update sees a null pheromone and calls Stop, which skips removal
			// because the owner is null.
			_owner = null;
			_bodyModule = null;
			_pheromone = null;
		} // Reset
		
		/// <summary>
		/// Type the specified Environment.
		/// </summary>
		/// <returns>The type.</returns>
		public override System.Type Type () {
			return typeof( PheromoneModule );
		}
	} // PheromoneModule
} // Fentanor.AI.Core.Msa.Module
