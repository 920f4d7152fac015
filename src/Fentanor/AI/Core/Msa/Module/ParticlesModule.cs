using UnityEngine;
using System;
using Fentanor.AI.Core.Msa.Entity;
using Fentanor.AI.Core.Msa.Module;
using Fentanor.Type;
using Fentanor.Utils;
namespace Fentanor.AI.Core.Msa.Module {
	/// <summary>
	/// A module to bind the emission of particle to the agent's life
	/// </summary>
	public class ParticlesModule : AbstractModule {
		/// <summary>
		/// The particle system to use
		/// </summary>
		private Fentanor.Type.Particles _particles = null;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Fentanor.AI.Core.Msa.Module.ParticlesModule"/> class.
		/// </summary>
		/// <param name="particles">Particles.</param>
		public ParticlesModule( Particles particles ) {
			_particles = particles;
		} // ctor
		
		/// <summary>
		/// Initialize the specified environment.
		/// </summary>
		/// <param name="environment">Environment.</param>
		public override void Initialize (Environment environment) {
			// The emitter's configured rate is captured first so later ratios scale from it; this
			// needs a non-null emitter, unlike Pause and Resume, which tolerate null.
			_particles.originalRate = _particles.emitter.emission.rate;
			// Re-applying the stored ratio clamps it and notifies listeners now that the emitter
			// exists.
			_particles.SetEmissionRatio( _particles.emissionRatio );
		}
		
		/// <summary>
		/// Sets the emission ratio of the particle system . ex 0.5 will emit particles at the half of the original rate of emission.
		/// The value of the ratio needs to be between 0.0 and 1.0 (included).
		/// </summary>
		/// <param name="emissionRatio">Emission ratio.</param>
		public void SetEmissionRatio( float emissionRatio ){
			// Pass-through: clamping to the range 0 to 1 and the change signal come from
			// Particles.
			_particles.SetEmissionRatio( emissionRatio );
		}
		
		/// This module do not need update to works
		/// <summary>
		/// Update the specified Environment.
		/// </summary>
		/// <param name="Environment">Environment.</param>
		public override void Update (Environment environment) {
		} // Update
		
		/// <summary>
		/// Pause the particle system.
		/// </summary>
		public override void Pause ()	{
			if( _particles.emitter == null )
				return;
			// Stop ends emission entirely, while Pause freezes particles in place; the slaves
			// always follow the master's choice.
			if( _particles.stopOnPause ){
				_particles.emitter.Stop();
				for( int i = 0; i < _particles.slaveEmitter.Count; i++ )
					_particles.slaveEmitter[i].Stop();
			}
			else{
				_particles.emitter.Pause();
				for( int i = 0; i < _particles.slaveEmitter.Count; i++ )
					_particles.slaveEmitter[i].Pause();
			}
  
			// Clearing runs after the stop or pause, so the particles already alive are removed
			// too.
			if( _particles.clearOnPause ){
				_particles.emitter.Clear();
				for( int i = 0; i < _particles.slaveEmitter.Count; i++ )
					_particles.slaveEmitter[i].Clear();
			}
		} // Pause
		
		/// <summary>
		/// Resume the particle system.
		/// </summary>
		public override void Resume () {
			if( _particles.emitter == null )
				return;
			// Only a stopped or paused emitter is restarted, so calling Resume on a running one
			// does nothing.
			if( _particles.emitter.isStopped || _particles.emitter.isPaused ){
				// With clearOnPause set, Simulate restarts the emitter and brings it back to its time
				// before Play, restoring the particles removed on pause; otherwise they are still there
				// and play on from where they stopped.
				if( _particles.clearOnPause )
					_particles.emitter.Simulate( _particles.emitter.time, true, _particles.clearOnPause /*true if you want to restart the simulation*/ );
				_particles.emitter.Play();
				// Slave emitters are only resumed when the master was stopped or paused.
				for( int i = 0; i < _particles.slaveEmitter.Count; i++ ){
					if( _particles.clearOnPause )
						_particles.slaveEmitter[i].Simulate( _particles.slaveEmitter[i].time, true, _particles.clearOnPause /*true if you want to restart the simulation*/ );
					_particles.slaveEmitter[i].Play();
				}
			}
		} // Resume
		
		/// <summary>
		/// Reset this instance.
		/// </summary>
		public override void Reset (){
			// Disposing the signal drops every listener of the shared Particles object, not just
			// those bound through this module.
			_particles.ratioChanged.Dispose();
		} // Reset
		
		/// <summary>
		/// Type this ParticleModule instance.
		/// </summary>
		/// <returns>The type of this module.</returns>
		public override System.Type Type () {
			return typeof( ParticlesModule );
		} // Type
	} // ParticlesModule
} // Fentanor.AI.Core.Msa.Module
