using System;
using UnityEngine;
namespace Fentanor.Type {
	/// <summary>
	/// A class that store pheromone data.
	/// </summary>
	public class Pheromone{
		/// <summary>
		/// The pheromone initial force
		/// </summary>
		public float force = 0;
		
		/// <summary>
		/// The pheromone force value.
		/// </summary>
		public float currentForce = 0;
		
		/// <summary>
		/// The pheromone current size
		/// </summary>
		public float size = 0;
		
		/// <summary>
		/// The inflation speed
		/// </summary>
		public float inflation = 0;
		
		/// <summary>
		/// The pheromone start size.
		/// </summary>
		public float startSize = 0;

		/// <summary>
		/// The pheromone lifetime.
		/// </summary>
		public float lifeTime = 0;
		
		/// <summary>
		/// The start time of the pheromone.
		/// </summary>
		public float startTime = 0;
		
		/// <summary>
		/// The pheromone name.
		/// </summary>
		public string name = "";

		/// <summary>
		/// Initializes a new instance of the <see cref="Pheromone"/> class.
		/// </summary>
		public Pheromone(){
		} // ctor
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Pheromone"/> class.
		/// </summary>
		/// <param name="pheromone">The pheromone to copy.</param>
		public Pheromone( Pheromone pheromone ){
			// Field-by-field copy, so the new pheromone's timing and force can change without
			// touching the source.
			force = pheromone.force;
			currentForce = pheromone.currentForce;
			startTime = pheromone.startTime;
			lifeTime = pheromone.lifeTime;
			size = pheromone.size;
			inflation = pheromone.inflation;
			name = pheromone.name;
			startSize = pheromone.startSize;
		} // ctor Pheromone
	} // Pheromone
} // Fentanor.Type
