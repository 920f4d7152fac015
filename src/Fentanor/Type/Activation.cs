/*
 * Serializable activation settings; Clone copies activeCharacter and frustumSize and leaves the
 * copy's active at its default of true.
 */
using System;
using UnityEngine;

namespace Fentanor.Type {
	[Serializable]
	public class Activation {
		public Activation Clone(){
			return new Activation() { activeCharacter = this.activeCharacter,
									  frustumSize     = this.frustumSize };
		}

		public bool  activeCharacter = false;
		public float frustumSize     = 64f;
		public bool active = true;
	}
}
