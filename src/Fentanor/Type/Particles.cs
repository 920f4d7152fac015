using UnityEngine;
using System;
using System.Collections.Generic;
using Signal;
namespace Fentanor.Type {
	/// <summary>
	/// A class that store ParticleSystem object
	/// </summary>
	[Serializable]
	public class Particles{
		/// <summary>
		/// Gets the emission ratio changed signal.
		/// </summary>
		/// <value>The ratio changed.</value>
		public Signal<float> ratioChanged{ get{ return _ratioChanged; }}

		/// <summary>
		/// The emitter to use 
		/// </summary>
		public ParticleSystem emitter = null;
		/// <summary>
		/// The ratio to use while emitting particles
		/// </summary>   
		public float emissionRatio = 1f;
		/// <summary>
		/// The rate particles are emitting
		/// </summary>
		public ParticleSystem.MinMaxCurve originalRate = new ParticleSystem.MinMaxCurve(0f);
		/// <summary>
		/// Whether or not to stop particle emission when paused
		/// </summary>
		public bool stopOnPause = false;
		/// <summary>
		/// Whether or not to clear the particles when paused
		/// </summary>
		public bool clearOnPause = false;
		/// <summary>
		/// A list of slave emitter who will emits as a child of the emission of this emitter
		/// </summary>
		public List<ParticleSystem> slaveEmitter = new List<ParticleSystem>();
		
		private Signal<float> _ratioChanged = new Signal<float>();
		
		/// <summary>
		/// Sets the emission ratio to use for the emitter. To use when emitting.
		/// </summary>
		/// <param name="ratio">Ratio.</param>
		public void SetEmissionRatio( float ratio ){
			// Out-of-range ratios are clamped rather than rejected, so 1.5 becomes 1 and -0.2
			// becomes 0.
			if( ratio > 1f )
				ratio = 1f;
			if( ratio < 0f )
				ratio = 0f;
			
			emissionRatio = ratio;
			// Listeners are only told of the new ratio once an emitter is assigned; before that
			// the value is stored silently and the change is not signalled.
			if( emitter != null )
				_ratioChanged.Execute(emissionRatio);
		}
	} // Particles
} // Fentanor.Type namespace
