using UnityEngine;
using System;
namespace Fentanor.Type {
	/// <summary>
	/// Contact is used to declare a bound zone in the environment, it is a cube with a customisable size, position and number of touch required to fire a touch
	/// </summary>
	[Serializable]
	public class Contact {
		/// <summary>
		/// The number of pixel max of distance between touch to be considered as a click event 
		/// </summary>
		public uint numPixelToClick = 2;
		/// <summary>
		/// The offset position of the zone relative to the body position
		/// </summary>
		public Vector3 offset = new Vector3();
		/// <summary>
		/// The scale of the cube
		/// </summary>
		public Vector3 scale = new Vector3( 1f, 1f, 1f );
		/// <summary>
		/// The distance when an entity can see and be seen, if an entity is too far the perfomance does not matter and those kind of agents are ignored
		/// </summary>
		public float clickableDistance = 10f;
	} // Contact
} // Fentanor.Type
